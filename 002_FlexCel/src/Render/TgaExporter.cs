/*
 * Renders a sheet's drawing objects onto a canvas. It covers embedded pictures with cropping and
 * colour conversion, a large set of preset shapes built from point arrays, free-form shapes whose
 * geometry is decoded from packed vertex, segment and guide byte options, and form controls such
 * as check boxes, option buttons, combo and list boxes, spinners and scroll bars. The shape
 * methods read the bounds from Admins and the adjust values and flips from BodyBlock. They take a
 * brush from GetReader and a pen from EnumDiffNumber, draw on the LockSlim canvas with the
 * clipping mode in DateOnlyString, and dispose of both inside the call. Curved outlines are built
 * as a start point followed by triples of points, made by AddQuarterArc, AddLineTo and the side
 * and corner helpers, and are drawn with ModifyBy; straight polygons go to TestUpdateAll. Most
 * shape methods return the rectangle where the shape's text belongs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Pdf;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Draws the images, shapes and form controls of an object.
	/// </summary>
	internal class TgaExporter : SocketProxy
	{
		#region Constructors
		/// <summary>
		/// Sets no state of its own; every argument goes straight to the SocketProxy constructor.
		/// </summary>
		public TgaExporter(StringMatcher vector, ExcelFile otherSub, TShapeProperties checkedToken, ProcSymIa64 scriptArgs, TUIRectangle logDate, double overrides, TClippingStyle firstRun) : base(vector, otherSub, checkedToken, scriptArgs, logDate, overrides, firstRun)
		{
		}
		#endregion

		#region Static methods
		/// <summary>
		/// Draws a blip binary data.
		/// </summary>
		internal static void WriteBinary(StringMatcher stringMatcher, TCropArea cropArea, long transparent, int brightness, int contrast, int gamma, TUIColor color, bool bw, bool grayScale, TUIRectangle clipRect, MemoryStream str)
		{
			// Rewinds so decoding starts at the first byte, whatever position the caller left the
			// stream at.
			str.Position = 0;
			// The decoded image, possibly rasterized down to the clip size by GetImage, belongs to
			// this using block; converted copies made below are disposed separately, so their
			// cleanup never frees this one.
			using (TUIImage tmp = GetImage(str, clipRect))
				{

				try
				{
					// Stays true unless the crop leaves nothing to show; a false value skips
					// drawing instead of throwing.
					bool isClipOK = true;

					// With no crop values the whole image is the source area.
					TUIRectangle area = new TUIRectangle(0, 0, tmp.Width, tmp.Height);

					// Crop values are fractions of the image size counted in 1/65536 steps, and
					// only non-zero values change the source area.
					if (cropArea.CropFromLeft != 0 || cropArea.CropFromRight != 0 || cropArea.CropFromTop != 0 || cropArea.CropFromBottom != 0)
					{
						double height = tmp.Height;
						// Example: a 200-pixel wide image gives dx = 200/65536, so CropFromLeft
						// 16384 yields left = 50 and CropFromRight 16384 yields right = 150, a
						// source area 100 pixels wide.
						double dy = height / 65536;
						double width = tmp.Width;
						double dx = width / 65536;

						double left = cropArea.CropFromLeft * dx;
						double top = cropArea.CropFromTop * dy;
						double right = width - cropArea.CropFromRight * dx;
						double bottom = height - cropArea.CropFromBottom * dy;
						
						// These checks catch crops that overlap or pass the far edge; together
						// with the positive-size test below they make an over-cropped picture draw
						// nothing.
						if (left > width) isClipOK = false;
						if (top > height) isClipOK = false;
						if (right < left) isClipOK = false;
						if (bottom < top) isClipOK = false;

						area = new TUIRectangle(left, top, right - left, bottom - top);
					}

					// Drawing happens only when the crop left a non-empty area; degenerate
					// pictures are skipped without any error.
					if (isClipOK && area.Width > 0 && area.Height > 0)
					{
						// tmp1 tracks the image actually drawn; it differs from tmp only after a
						// conversion has created a new image that this method owns.
						TUIImage tmp1 = tmp;
						try
						{
							if (grayScale) 
							{
								tmp1 = tmp.ConvertToGrayscale();
								// Once the pixels are converted, the stream bytes no longer
								// describe the drawn image, so FindAll receives a null stream
								// instead of them.
								str = null;
							};
							// When both flags are set, bi-level conversion runs after grayscale
							// and works on the grayscale copy.
							if (bw)
							{
								str = null;
								TUIImage tmp2 = tmp1;
								try
								{
									tmp2 = tmp1.ConvertToBiLevel();
								}
								finally
								{
									// The intermediate grayscale copy is freed once the bi-level
									// copy exists; the using-owned source image is left alone.
									if (tmp1 != tmp) tmp1.Dispose();
									tmp1 = tmp2;
								}
							}
							
							// Draws the chosen area of the image, converted or not, into clipRect
							// with the transparency, brightness, contrast, gamma and colour
							// settings that ProcessFor passed in.
							stringMatcher.FindAll(tmp1, clipRect, area, transparent, brightness, contrast, gamma, color, str);
						}
						finally
						{
							// Only images created in this method are disposed here; tmp itself
							// belongs to the enclosing using block.
							if (tmp1 != tmp)
							{
								tmp1.Dispose();
								tmp1 = null;
							}
						}
					}
				}
				catch (System.Runtime.InteropServices.ExternalException ex)
				{
					// Decoding or drawing failures become a corrupt-image error only when
					// FlexCelTrace.Offset is on; otherwise they are swallowed, so one bad picture
					// never stops the rest of the sheet from rendering.
					if (FlexCelTrace.Offset) FlexCelTrace.SetMaxSize(new TRenderCorruptImageError(ex.Message));
				}
				catch (FlexCelPdfException ex)
				{
					// Errors from PDF output are handled the same way as the external errors
					// above.
					if (FlexCelTrace.Offset) FlexCelTrace.SetMaxSize(new TRenderCorruptImageError(ex.Message));
				}
			}
		}

		/// <summary>
		/// Decodes the stream into an image and replaces a metafile that is more than twice the
		/// clip size in either direction by a raster of clipRect's size; the caller owns the
		/// returned image and must dispose of it.
		/// </summary>
		private static TUIImage GetImage(MemoryStream imageStream, TUIRectangle clipRect)
		{
			TUIImage tmp = TUIImage.FromStream(imageStream);
			try
			{

				// Images with empty dimensions are returned as they are; WriteBinary then finds no
				// positive area and draws nothing.
				if (tmp.Width <= 0 || tmp.Height <= 0) return tmp;

				// Example: a 2000x1500 metafile drawn into a 300x200 clip exceeds twice the clip
				// width, so it is rasterized; a bitmap of that size is kept as it is, because only
				// metafiles are replaced.
				if (tmp.Width > clipRect.Width * 2 || tmp.Height > clipRect.Height * 2) //This is to save memory.
				{
					if (tmp.IsMetafile)
					{
						try
						{
							// The raster takes the metafile's place, and the finally block
							// disposes of the metafile whether rasterizing succeeded or not.
							return tmp.RasterMetafile(clipRect);
						}
						finally
						{
							tmp.Dispose();
							// Nulling tmp stops the catch below from disposing of the metafile a
							// second time if RasterMetafile throws.
							tmp = null;
						}
					}
				}

				return tmp;
			}
			catch
			{
				// Frees the partly built image before the exception travels on to WriteBinary's
				// handlers.
				if (tmp != null) tmp.Dispose();
				throw;
			}

		}
		#endregion

		/// <summary>
		/// Collects the four crop options of a picture; a side whose option is absent stays at 0,
		/// which WriteBinary treats as no crop.
		/// </summary>
		private static TCropArea GetCropArea(TShapeOptionList shapeProperties)
		{
			TCropArea ret = new TCropArea();
			MockDatabase fe = shapeProperties[TShapeOption.cropFromRight];
			// The code takes the entry's IsDeleted value, truncated to int, as the crop amount.
			if (fe != null) ret.CropFromRight = (int)fe.IsDeleted;

			fe = shapeProperties[TShapeOption.cropFromTop];
			if (fe != null) ret.CropFromTop = (int)fe.IsDeleted;

			fe = shapeProperties[TShapeOption.cropFromLeft];
			if (fe != null) ret.CropFromLeft = (int)fe.IsDeleted;

			fe = shapeProperties[TShapeOption.cropFromBottom];
			if (fe != null) ret.CropFromBottom = (int)fe.IsDeleted;
			return ret;
		}

		/// <summary>
		/// Draws a picture shape. It loads the image bytes for pictureOffset from the workbook in
		/// PerTrial, then applies the brush, the picture and the pen according to
		/// DummyThis.TestField1 and the picture options of BodyBlock.
		/// </summary>
		internal void ProcessFor(int pictureOffset)
		{
			// Stays Unknown when no image data is found; then only the brush and pen passes run.
			TXlsImgType xlsImgType = TXlsImgType.Unknown;
			
			using (MemoryStream str = new MemoryStream()) try
			{
				// Writes the image bytes into str and reports their kind through xlsImgType.
				PerTrial.GetImage(pictureOffset, BodyBlock.ObjectPath, ref xlsImgType, str, true);
				// Rewinds so WriteBinary decodes from the start of the bytes just written.
				str.Position = 0;
				
				using (TUIPen drawPen = TakeStart(false))
				using (TUIBrush brush = IsSealed(true))
				{

					// When TestField1 is zero the order is brush call, picture, pen rectangle, so
					// the border is drawn last, on top of the image.
					if (DummyThis.TestField1 == 0)
					{
						if (brush != null) LockSlim.FalseReturnsF(brush, Admins);
						// Option defaults are no transparent colour (-1), brightness 0, contrast
						// 0x10000 and gamma 0. Bit 1 of pictureActive feeds the bi-level flag and
						// bit 2 the grayscale flag, in WriteBinary's parameter order.
						if (xlsImgType != TXlsImgType.Unknown) WriteBinary(LockSlim, GetCropArea(BodyBlock.ShapeOptions), BodyBlock.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), BodyBlock.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), BodyBlock.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), BodyBlock.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, BodyBlock.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), BodyBlock.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), Admins, str);
						// The border is a plain rectangle over the shape bounds.
						if (drawPen != null) LockSlim.NextQueueHash(drawPen, Admins.Left, Admins.Top, Admins.Width, Admins.Height);
					}
					else
					{
						// In the other mode, a pen makes only the FalseReturnsF call with the
						// brush and bounds, and the picture is not drawn.
						if (drawPen != null)
						{
							LockSlim.FalseReturnsF(brush, Admins);
						}
						else
						{
							if (xlsImgType != TXlsImgType.Unknown) {
								// Gray is passed when the brush is absent or not solid; a solid
								// brush passes its own colour to WriteBinary.
								TUIColor pictureColor = Colors.Gray;
								TUISolidBrush sb = brush as TUISolidBrush;
								if (sb != null) 
								{
									pictureColor = sb.Color;
								}
								WriteBinary(LockSlim, GetCropArea(BodyBlock.ShapeOptions), BodyBlock.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), BodyBlock.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), BodyBlock.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), BodyBlock.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), pictureColor, BodyBlock.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), BodyBlock.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), Admins, str);
							}
						}
					}
				}

			}
			catch (FileNotFoundException ex)
			{
				// A missing image source is reported only when tracing is on; otherwise the shape
				// is left undrawn and no exception escapes.
				if (FlexCelTrace.Offset) FlexCelTrace.SetMaxSize(new TRenderErrorDrawingImageError(ex.Message));
			}
		}

		/// <summary>
		/// Draws an oval arrowhead centred on (x, y) with radii rx and ry, filled in the pen
		/// colour; without a pen nothing is drawn.
		/// </summary>
		private static void DrawOvalArrow(StringMatcher canvas, TUIPen pen, double x, double y, double rx, double ry)
		{
			// GetEllipsePoints takes the top-left corner of the bounding box, so subtracting the
			// radii centres the oval on the line end.
			TPointF[] points = GetEllipsePoints(x - rx, y - ry, rx, ry);
			if (pen != null)
			{
				using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
				{
					canvas.DeleteStream(pen, brush, points);
				}
			}
		}

		/// <summary>
		/// Draws one arrowhead with its tip at (x2, y2), pointing along the direction from (x1,
		/// y1). Length and width come from GetArrowLength and GetArrowWidth, and style 0 draws
		/// nothing.
		/// </summary>
		private static void DrawArrow(StringMatcher canvas, TUIPen pen, double x1, double y1, double x2, double y2, TArrowStyle style, double length, double width, TClippingStyle clippingStyle)
		{
			if (style == 0) return;

			// cos and sin form the unit direction of the line; for a zero-length line both stay 0,
			// so every polygon arrowhead collapses onto its tip.
			double distance = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
			double cos = 0;
			if (x2 != x1) cos = (x2 - x1) / distance;
			double sin = 0;
			if (y2 != y1) sin = (y2 - y1) / distance;

			if (style == TArrowStyle.Oval)
			{
				DrawOvalArrow(canvas, pen, x2, y2, length, width);
				return;
			}

			int pointCount = 3;
			// Stealth needs a fourth notch point and Diamond needs four corners; the other styles
			// use a three-point triangle.
			if (style == TArrowStyle.Stealth || style == TArrowStyle.Diamond) pointCount = 4;
			TPointF[] points = new TPointF[pointCount];

			if (style == TArrowStyle.Diamond)
			{
				// Diamond corners lie width to each side of the tip and length ahead of and behind
				// it. Example: a horizontal line (cos 1, sin 0) ending at (10,0) with both sizes
				// 2.8 gives (10,-2.8), (12.8,0), (10,2.8) and (7.2,0).
				points[0] = new TPointF(x2 + width * sin, y2 - width * cos);
				points[1] = new TPointF(x2 + length * cos, y2 + length * sin);
				points[2] = new TPointF(x2 - width * sin, y2 + width * cos);
				points[3] = new TPointF(x2 - length * cos, y2 - length * sin);
			}
			else
			{
				// The triangle's base sits 2*length back from the tip, width to each side.
				// Example: a horizontal line ending at (10,0) with sizes 2.8 gives (4.4,-2.8), the
				// tip (10,0) and (4.4,2.8).
				points[0] = new TPointF(x2 - 2 * length * cos + width * sin, y2 - 2 * length * sin - width * cos);
				points[1] = new TPointF(x2, y2);
				points[2] = new TPointF(x2 - 2 * length * cos - width * sin, y2 - 2 * length * sin + width * cos);
			}

			if (style == TArrowStyle.Stealth)
			{
				// The notch point sits 2/3 of length back from the tip, which makes the Stealth
				// outline concave; with length 2.8 on the line above it lands at about (8.13,0).
				points[3] = new TPointF(x2 - length * 2 / 3 * cos, y2 - length * 2 / 3 * sin);
			}

			// Open arrowheads are only stroked, and only when no clipping is active; under
			// clipping they draw nothing.
			if (style == TArrowStyle.Open)
			{
				if (clippingStyle == TClippingStyle.None) canvas.GetSlug(pen, points);
				return;
			}

			// Filled styles use a brush in the pen colour so the head matches the line; without a
			// pen nothing is drawn.
			if (pen != null)
			{
				using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
				{
					canvas.AddCandidate(pen, brush, points);
				}
			}
		}


		/// <summary>
		/// Draws a plain rectangle shape: a brush pass over the whole bounds with the current
		/// clipping mode, then a pen rectangle, which is drawn only when not clipping.
		/// </summary>
		internal void Changes()
		{
			using (TUIBrush brush = GetReader())
			{
				if (brush != null) LockSlim.GetContext(brush, Admins, DateOnlyString);
			}

			using (TUIPen drawPen = EnumDiffNumber())
			{
				if (drawPen != null && DateOnlyString == TClippingStyle.None)
					LockSlim.NextQueueHash(drawPen, Admins.X, Admins.Y, Admins.Width, Admins.Height);
			}

		}

		/// <summary>
		/// Writes one quarter ellipse into points[index..index+2] as two control points and an end
		/// point, continuing from points[index-1], so index must be at least 1 and three slots must
		/// be free. The end moves by (+rx,+ry) for quadrant 1, (-rx,+ry) for 2, (-rx,-ry) for 3 and
		/// (+rx,-ry) for 0, which on an ellipse runs top to right, right to bottom, bottom to left
		/// and left to top.
		/// </summary>
		private static void AddQuarterArc(TPointF[] points, int index, double rx, double ry, int quadrant)
		{
			int signX = quadrant <= 1 ? 1 : -1;
			int signY = (quadrant == 0 || quadrant == 3) ? 1 : -1;
			// vertical is 0 when the arc leaves its start horizontally (quadrants 1 and 3) and 1
			// when it leaves vertically; it decides which control point moves along x and which
			// along y.
			int vertical = (quadrant == 1 || quadrant == 3) ? 0 : 1;

			// Control offsets are 0.5541 of the radius; for example, rx = 10 puts the first
			// control point 5.541 units from the start along the start's direction of travel.
			double controlX = 0.5541 * rx * -signY;
			double controlY = 0.5541 * ry * -signX;

			// The end point is written first because the second control point is measured from it.
			points[index + 2] = new TPointF(points[index - 1].X + rx * signX, points[index - 1].Y + ry * -signY);
			points[index] = new TPointF(points[index - 1].X + controlX * (1 - vertical), points[index - 1].Y + controlY * vertical);
			points[index + 1] = new TPointF(points[index + 2].X + controlX * vertical, points[index + 2].Y + controlY * (1 - vertical));
		}

		/// <summary>
		/// Returns a closed ellipse as 13 points inside the box whose top-left is (x, y) with radii
		/// rx and ry: the top centre, then four quarter arcs of three points each, running
		/// clockwise on screen through right, bottom and left back to the top.
		/// </summary>
		private static TPointF[] GetEllipsePoints(double x, double y, double rx, double ry)
		{
			TPointF[] result = new TPointF[13];
			result[0] = new TPointF(x + rx, y);
			AddQuarterArc(result, 1, rx, ry, 1);
			AddQuarterArc(result, 4, rx, ry, 2);
			AddQuarterArc(result, 7, rx, ry, 3);
			AddQuarterArc(result, 10, rx, ry, 0);
			return result;
		}

		/// <summary>
		/// Appends a straight segment in the same triple layout as the arcs: the current end point
		/// and the target act as the two control points, and the target becomes the new end. The
		/// list must already hold a start point.
		/// </summary>
		private static void AddLineTo(List<TPointF> points, double x, double y)
		{
			points.Add(points[points.Count - 1]);
			points.Add(new TPointF(x, y));
			points.Add(points[points.Count - 1]);
		}

		/// <summary>
		/// Circular case of AddEllipticCorner with equal radii.
		/// </summary>
		private static void AddCorner(List<TPointF> points, double x, double y, double radius, int quadrant)
		{
			AddEllipticCorner(points, x, y, radius, radius, quadrant);
		}

		/// <summary>
		/// Runs a straight edge to where the corner arc begins, then appends the quarter arc for
		/// the given quadrant; a zero radius adds only the line to the corner itself, which gives a
		/// sharp corner.
		/// </summary>
		private static void AddEllipticCorner(List<TPointF> points, double x, double y, double rx, double ry, int quadrant)
		{
			// The line stops rx short of the corner along x for quadrants 1 and 3, and ry short
			// along y for quadrants 0 and 2. Example: quadrant 1 at the top-right corner (Right,
			// Y) ends the line at (Right - rx, Y), where the top-to-right arc starts.
			int dx = quadrant == 3 ? 1 : quadrant == 1 ? -1 : 0;
			int dy = quadrant == 2 ? -1 : quadrant == 0 ? 1 : 0;

			AddLineTo(points, x + dx * rx, y + dy * ry);
			if (rx > 0 && ry > 0)
			{
				// A scratch array lets AddQuarterArc read the current end point from slot 0; only
				// the three new points are copied back into the list.
				TPointF[] arc = new TPointF[4];
				arc[0] = points[points.Count - 1];
				AddQuarterArc(arc, 1, rx, ry, quadrant);
				for (int i = 1; i < arc.Length; i++)
				{
					points.Add(arc[i]);
				}
			}
		}

		/// <summary>
		/// Circular case of AddEllipticSide with equal radii.
		/// </summary>
		private static void AddSide(TPointF[] points, int index, double radius, int quadrant, double dx, double dy)
		{
			AddEllipticSide(points, index, radius, radius, quadrant, dx, dy);
		}

		/// <summary>
		/// Fills six slots from index: a straight move by (dx, dy) written as a triple, then a
		/// quarter arc of the given quadrant. Chained four times after one start point, it gives
		/// the 25-point rounded outlines used below.
		/// </summary>
		private static void AddEllipticSide(TPointF[] points, int index, double rx, double ry, int quadrant, double dx, double dy)
		{
			points[index] = points[index - 1];
			points[index + 1] = new TPointF(points[index - 1].X + dx, points[index - 1].Y + dy);
			points[index + 2] = points[index + 1];
			AddQuarterArc(points, index + 3, rx, ry, quadrant);
		}

		/// <summary>
		/// Draws a rounded rectangle whose corner radius comes from adjustValue (default 3424)
		/// divided by 10800, taken as a fraction of half the shorter side.
		/// </summary>
		internal TUIRectangle GetNames()
		{
			// Example: the default 3424 gives a roundness of 0.317; for a 100x60 shape the radius
			// is 30 * 0.317, about 9.5.
			double roundness = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				return PlusRegister1(LockSlim, Admins, DateOnlyString, roundness, brush, pen);
			}
		}

		/// <summary>
		/// Builds and draws a rounded rectangle. Starting right of the top-left corner, it adds the
		/// top, right, bottom and left sides clockwise, each followed by its corner arc. It returns
		/// the bounds inset by a third of the radius on every side as the text area.
		/// </summary>
		public static TUIRectangle PlusRegister1(StringMatcher canvas, TUIRectangle coords, TClippingStyle clippingStyle, double roundness, TUIBrush brush, TUIPen pen)
		{
			// A roundness of 1 makes the radius half the shorter side, so the straight parts of
			// the shorter sides have zero length and those ends become full semicircles.
			double radius = Math.Min(coords.Width, coords.Height) / 2 * roundness;
			TPointF[] points = new TPointF[25];
			points[0] = new TPointF(coords.X + radius, coords.Y);
			AddSide(points, 1, radius, 1, coords.Width - 2 * radius, 0);
			AddSide(points, 7, radius, 2, 0, coords.Height - 2 * radius);
			AddSide(points, 13, radius, 3, -(coords.Width - 2 * radius), 0);
			AddSide(points, 19, radius, 0, 0, -(coords.Height - 2 * radius));

			canvas.ModifyBy(pen, brush, points, clippingStyle);
			return new TUIRectangle(coords.X + radius / 3, coords.Y + radius / 3, coords.Width - 2 * radius / 3, coords.Height - 2 * radius / 3);
		}

		/// <summary>
		/// Right triangle with its apex straight above the base's left corner, subject to the
		/// shape's flips.
		/// </summary>
		internal void DoJsonEscape(double offset)
		{
			LineUp3(offset, false);
		}

		/// <summary>
		/// Draws a triangle whose apex is offset horizontally from the left edge, with its base
		/// along the bottom. FlipH swaps left and right, FlipV swaps top and bottom, and
		/// flipVertical reverses the vertical choice again.
		/// </summary>
		internal void LineUp3(double offset, bool flipVertical)
		{
			TPointF[] points = new TPointF[3];
			double left = BodyBlock.FlipH ? Admins.Right : Admins.Left;
			double right = BodyBlock.FlipH ? Admins.Left : Admins.Right;
			double top = BodyBlock.FlipV ^ flipVertical ? Admins.Bottom : Admins.Top;
			double bottom = BodyBlock.FlipV ^ flipVertical ? Admins.Top : Admins.Bottom;
			// dx follows FlipH, so the apex moves toward the shape's interior in both
			// orientations.
			double dx = BodyBlock.FlipH ? -offset : offset;

			points[0] = new TPointF(left + dx, top);
			points[1] = new TPointF(left, bottom);
			points[2] = new TPointF(right, bottom);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}
		}

		/// <summary>
		/// Triangle whose apex position is adjustValue as a fraction of 21600 of the width; the
		/// default 10800 gives 0.5, which puts the apex at the middle.
		/// </summary>
		internal TUIRectangle PerformClone()
		{
			double adjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double offset = Admins.Width * adjust;
			DoJsonEscape(offset);

			// The text box moves by half of the apex's offset from centre; for example, adjust 0.5
			// adds nothing, while adjust 1 moves it a quarter of the width to the right.
			TUIRectangle textRect = new TUIRectangle(Admins.Left + (adjust - 0.5) * Admins.Width / 2 + Admins.Width / 3.65, Admins.Top + Admins.Height / 2, Admins.Width * 0.452054794520548, Admins.Height / 3);
			// The text rectangle goes through SocketProxy.ProcessError with the bounds and shape
			// before it is returned, as in most of the text-bearing shapes here.
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Right triangle with its apex at the top-left; its text box sits low on the left, where
		/// the triangle is wide.
		/// </summary>
		internal TUIRectangle AppendLabel()
		{
			DoJsonEscape(0);
			TUIRectangle textRect = new TUIRectangle(Admins.Left + Admins.Width / 8, Admins.Top + Admins.Height * 0.58, Admins.Width * 0.45, Admins.Height * 0.325);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Ellipse filling the bounds; the returned text area is inset by a third of each radius.
		/// </summary>
		internal TUIRectangle InitHash()
		{
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			TPointF[] points = GetEllipsePoints(Admins.X, Admins.Y, rx, ry);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Arrowhead length uses the same size table as the width.
		/// </summary>
		private static double GetArrowLength(long value)
		{
			return GetArrowWidth(value);
		}

		/// <summary>
		/// Maps a size option to drawing units: 0 gives 1.8, 2 gives 4.2, and any other value,
		/// including the default 1, gives 2.8.
		/// </summary>
		private static double GetArrowWidth(long value)
		{
			double result = 2.8;
			if (value == 0) result = 1.8;
			else if (value == 2) result = 4.2;
			return result;
		}

		/// <summary>
		/// Adds arrowheads to a straight line. The start arrow points from (x2, y2) to (x1, y1) and
		/// the end arrow from (x1, y1) to (x2, y2), so each tip sits on its own line end.
		/// </summary>
		internal static void TestBsonInt32(StringMatcher canvas, TUIPen pen, TShapeProperties shape, double x1, double y1, double x2, double y2, TClippingStyle clippingStyle)
		{
			QueueTraffic(canvas, pen, shape, x1, y1, x2, y2, x2, y2, x1, y1, clippingStyle);
		}

		/// <summary>
		/// Adds arrowheads to a polyline. For each end it takes as direction the nearest point that
		/// differs from that end, so repeated end points, common in the triple layout, never give a
		/// zero-length direction. Fewer than two points draw nothing.
		/// </summary>
		internal static void GenerateSlug(StringMatcher canvas, TUIPen pen, TShapeProperties shape, TPointF[] points, TClippingStyle clippingStyle)
		{
			int count = points.Length;
			if (count < 2) return;

			int first = 1;
			while (first < count - 1 && points[first] == points[0]) first++;

			// Example: for the points A, A, B, C, C both loops stop at index 2, so the start arrow
			// uses B toward A and the end arrow B toward C.
			int last = count - 1;
			while (last > 0 && points[last] == points[count - 1]) last--;

			QueueTraffic(canvas, pen, shape, points[last].X, points[last].Y, points[count - 1].X, points[count - 1].Y, points[first].X, points[first].Y, points[0].X, points[0].Y, clippingStyle);
		}

		/// <summary>
		/// Reads the start and end arrowhead options of the shape and draws each one whose style is
		/// not 0, sized by the length and width options (default 1, which gives 2.8 units).
		/// </summary>
		internal static void QueueTraffic(StringMatcher canvas, TUIPen pen, TShapeProperties shape, double endFromX, double endFromY, double endX, double endY, double startFromX, double startFromY, double startX, double startY, TClippingStyle clippingStyle)
		{
			TArrowStyle style = (TArrowStyle)shape.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if (style != 0)
			{
				long size = shape.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				double length = GetArrowLength(size);
				size = shape.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
				double width = GetArrowWidth(size);
				DrawArrow(canvas, pen, startFromX, startFromY, startX, startY, style, length, width, clippingStyle);
			}

			style = (TArrowStyle)shape.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if (style != 0)
			{
				long size = shape.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				double length = GetArrowLength(size);
				size = shape.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
				double width = GetArrowWidth(size);
				DrawArrow(canvas, pen, endFromX, endFromY, endX, endY, style, length, width, clippingStyle);
			}
		}

		/// <summary>
		/// Draws a straight line between opposite corners of the bounds, with the corners swapped
		/// by the flips, and returns the whole bounds.
		/// </summary>
		internal TUIRectangle MapVirtualKey()
		{
			double x1 = BodyBlock.FlipH ? Admins.Right : Admins.Left;
			double x2 = BodyBlock.FlipH ? Admins.Left : Admins.Right;
			double y1 = BodyBlock.FlipV ? Admins.Bottom : Admins.Top;
			double y2 = BodyBlock.FlipV ? Admins.Top : Admins.Bottom;

			using (TUIPen pen = EnumDiffNumber())
			{
				// The line itself is stroked only without clipping, but arrowheads are still
				// requested; DrawArrow skips open heads under clipping on its own.
				if (DateOnlyString == TClippingStyle.None) LockSlim.FixupElement(pen, x1, y1, x2, y2);
				TestBsonInt32(LockSlim, pen, BodyBlock, x1, y1, x2, y2, DateOnlyString);
			}
			return Admins;
		}

		/// <summary>
		/// Diamond through the midpoints of the four sides; text goes in the central half of the
		/// bounds.
		/// </summary>
		internal TUIRectangle ChunkedSend()
		{
			TPointF[] points = new TPointF[4];
			points[0] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Top);
			points[1] = new TPointF(Admins.Right, Admins.Top + Admins.Height / 2);
			points[2] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Bottom);
			points[3] = new TPointF(Admins.Left, Admins.Top + Admins.Height / 2);
			// Polygons are built in plain bounds coordinates and then passed by reference to
			// SocketProxy.BookmarkAdded, together with the bounds and the shape, before drawing.
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + Admins.Width / 4, Admins.Top + Admins.Height / 4, Admins.Width / 2, Admins.Height / 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Parallelogram slanted by adjustValue (the caller supplies the default) as a fraction of
		/// 21600 of the width. Example: 5400 on a 200-wide shape moves the top-left corner 50 to
		/// the right and the bottom-right corner 50 to the left.
		/// </summary>
		internal TUIRectangle OperatorPlus(long defaultAdjust)
		{
			double offset = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			TPointF[] points = new TPointF[4];
			points[0] = new TPointF(Admins.Left + offset, Admins.Top);
			points[1] = new TPointF(Admins.Right, Admins.Top);
			points[2] = new TPointF(Admins.Right - offset, Admins.Bottom);
			points[3] = new TPointF(Admins.Left, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + offset, Admins.Top, Admins.Width - 2 * offset, Admins.Height);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Trapezoid whose bottom edge is inset by the adjust offset on both sides; invert also
		/// passes the points through SocketProxy.GetPdbFileName.
		/// </summary>
		internal TUIRectangle TestCountOne(long defaultAdjust, bool invert)
		{
			double offset = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			TPointF[] points = new TPointF[4];
			points[0] = new TPointF(Admins.Left, Admins.Top);
			points[1] = new TPointF(Admins.Right, Admins.Top);
			points[2] = new TPointF(Admins.Right - offset, Admins.Bottom);
			points[3] = new TPointF(Admins.Left + offset, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);
			if (invert) SocketProxy.GetPdbFileName(ref points, Admins);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + offset, Admins.Top, Admins.Width - 2 * offset, Admins.Height);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Octagon whose corners are cut by adjustValue/21600 of the shorter side; for example, the
		/// default 6171 on a 100x80 shape cuts about 22.9 from each corner.
		/// </summary>
		internal TUIRectangle InheritTypes()
		{
			double minSize = Math.Min(Admins.Width, Admins.Height);
			double corner = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * minSize / 21600.0;
			TPointF[] points = new TPointF[8];
			points[0] = new TPointF(Admins.Left + corner, Admins.Top);
			points[1] = new TPointF(Admins.Right - corner, Admins.Top);
			points[2] = new TPointF(Admins.Right, Admins.Top + corner);
			points[3] = new TPointF(Admins.Right, Admins.Bottom - corner);
			points[4] = new TPointF(Admins.Right - corner, Admins.Bottom);
			points[5] = new TPointF(Admins.Left + corner, Admins.Bottom);
			points[6] = new TPointF(Admins.Left, Admins.Bottom - corner);
			points[7] = new TPointF(Admins.Left, Admins.Top + corner);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			// The text box is inset by half the cut on each side.
			TUIRectangle textRect = new TUIRectangle(Admins.Left + corner / 2, Admins.Top + corner / 2, Admins.Width - corner, Admins.Height - corner);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Hexagon with its left and right points at mid-height and its top and bottom edges inset
		/// by the adjust offset at both ends.
		/// </summary>
		internal TUIRectangle AppendRecordTo(long defaultAdjust)
		{
			double offset = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			TPointF[] points = new TPointF[6];
			points[0] = new TPointF(Admins.Left + offset, Admins.Top);
			points[1] = new TPointF(Admins.Right - offset, Admins.Top);
			points[2] = new TPointF(Admins.Right, Admins.Top + Admins.Height / 2);
			points[3] = new TPointF(Admins.Right - offset, Admins.Bottom);
			points[4] = new TPointF(Admins.Left + offset, Admins.Bottom);
			points[5] = new TPointF(Admins.Left, Admins.Top + Admins.Height / 2);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + offset / 2, Admins.Top + offset / 2, Admins.Width - offset, Admins.Height - offset);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Pentagon with its apex at the top centre; the side corners are 3/8 of the height down
		/// and the bottom corners are inset 6/31 of the width.
		/// </summary>
		internal TUIRectangle ShowErrorImage()
		{
			double shoulderY = Admins.Height * 3 / 8;
			double baseInset = Admins.Width * 6 / 31;
			TPointF[] points = new TPointF[5];
			points[0] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Top);
			points[1] = new TPointF(Admins.Right, Admins.Top + shoulderY);
			points[2] = new TPointF(Admins.Right - baseInset, Admins.Bottom);
			points[3] = new TPointF(Admins.Left + baseInset, Admins.Bottom);
			points[4] = new TPointF(Admins.Left, Admins.Top + shoulderY);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + baseInset, Admins.Top + shoulderY * 2 / 3, Admins.Width - 2 * baseInset, Admins.Height - shoulderY * 2 / 3);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Plus sign made by removing arm-sized squares from each corner, where arm is
		/// adjustValue/21600 of the shorter side (default 5400, a quarter); the text area is what
		/// remains after removing arm from every side.
		/// </summary>
		internal TUIRectangle ThreadNameTest()
		{
			double minSize = Math.Min(Admins.Width, Admins.Height);
			double arm = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * minSize / 21600.0;
			TPointF[] points = new TPointF[12];
			points[0] = new TPointF(Admins.Left + arm, Admins.Top);
			points[1] = new TPointF(Admins.Right - arm, Admins.Top);
			points[2] = new TPointF(Admins.Right - arm, Admins.Top + arm);
			points[3] = new TPointF(Admins.Right, Admins.Top + arm);
			points[4] = new TPointF(Admins.Right, Admins.Bottom - arm);
			points[5] = new TPointF(Admins.Right - arm, Admins.Bottom - arm);
			points[6] = new TPointF(Admins.Right - arm, Admins.Bottom);
			points[7] = new TPointF(Admins.Left + arm, Admins.Bottom);
			points[8] = new TPointF(Admins.Left + arm, Admins.Bottom - arm);
			points[9] = new TPointF(Admins.Left, Admins.Bottom - arm);
			points[10] = new TPointF(Admins.Left, Admins.Top + arm);
			points[11] = new TPointF(Admins.Left + arm, Admins.Top + arm);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + arm, Admins.Top + arm, Admins.Width - 2 * arm, Admins.Height - 2 * arm);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Cylinder drawn as a body outline plus a separate lid curve; lidHeight is
		/// adjustValue/21600 of the height (default 5400, a quarter).
		/// </summary>
		internal TUIRectangle AsImage()
		{
			double lidHeight = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Admins.Height / 21600.0;
			TPointF[] body = new TPointF[19];
			// The body starts low on the left side, rises along it, crosses the top through the
			// upper half of the lid ellipse, goes down the right side and closes along the bottom
			// curve.
			body[0] = new TPointF(Admins.X, Admins.Bottom - lidHeight / 2);
			AddEllipticSide(body, 1, Admins.Width / 2, lidHeight / 2, 0, 0, -(Admins.Height - lidHeight));
			AddQuarterArc(body, 7, Admins.Width / 2, lidHeight / 2, 1);
			AddEllipticSide(body, 10, Admins.Width / 2, lidHeight / 2, 2, 0, Admins.Height - lidHeight);
			AddQuarterArc(body, 16, Admins.Width / 2, lidHeight / 2, 3);
			SocketProxy.BookmarkAdded(ref body, Admins, BodyBlock);

			// The lid is the lower half of the top ellipse, from the right side through its lowest
			// point to the left side, drawn after the body so the rim stays visible.
			TPointF[] lid = new TPointF[7];
			lid[0] = new TPointF(Admins.Right, Admins.Top + lidHeight / 2);
			AddQuarterArc(lid, 1, Admins.Width / 2, lidHeight / 2, 2);
			AddQuarterArc(lid, 4, Admins.Width / 2, lidHeight / 2, 3);
			SocketProxy.BookmarkAdded(ref lid, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, body, DateOnlyString);
				// The rim is stroked with no fill, and only when ReadOffQueue agrees, given
				// whether a brush exists.
				if (ReadOffQueue(brush != null)) LockSlim.ModifyBy(pen, null, lid, DateOnlyString);
			}

			// The text area starts below the lid and ends above the bottom curve: the height minus
			// 1.5 lid heights.
			TUIRectangle textRect = new TUIRectangle(Admins.Left, Admins.Top + lidHeight, Admins.Width, Admins.Height - lidHeight * 3 / 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Lightens one colour channel (shade 1 and 2) or darkens it (shade -1 and -2) with fixed
		/// linear formulas, clamped to 0..255; any other shade returns the value unchanged.
		/// </summary>
		internal static int Visual(int value, int shade)
		{
			int result = value;
			switch (shade)
			{
				case 2:
					// Example for a value of 200: shade 2 gives round(222.43) = 222, shade 1 gives
					// ceiling(210) = 210, shade -1 gives round(160.73) = 161 and shade -2 gives
					// round(119.88) = 120.
					result = (int)Math.Round(101.49 + value * 0.6047);
					break;
				case 1:
					result = (int)Math.Ceiling(value + 50 - value / 5.0);
					break;
				case -1:
					result = (int)Math.Round(0.1113 + value * 0.8031);
					break;
				case -2:
					result = (int)Math.Round(-0.1184 + value * 0.6);
					break;
			}

			// The clamp matters for shade 2 at the top end: 255 maps to round(255.69) = 256, which
			// is cut back to 255.
			if (result > 255) return 255;
			if (result < 0) return 0;
			return result;
		}

		/// <summary>
		/// Uses VersionInfo.TokenProvider as the fill mode.
		/// </summary>
		private static TUIBrush GetShadedBrush(TUIBrush brush, ref TUIBrush createdBrush, int shade)
		{
			return GetShadedBrush(brush, ref createdBrush, shade, VersionInfo.TokenProvider);
		}

		/// <summary>
		/// Returns a shaded copy of a solid brush, or the brush itself when fillMode is non-zero or
		/// the brush is not solid. A new brush is also stored in createdBrush, and only that one is
		/// for the caller to dispose, because the returned brush may be the caller's own.
		/// </summary>
		private static TUIBrush GetShadedBrush(TUIBrush brush, ref TUIBrush createdBrush, int shade, VersionInfo fillMode)
		{
			if (fillMode != 0) return brush;

			TUISolidBrush solidBrush = brush as TUISolidBrush;
			if (solidBrush != null)
			{
				TUIColor color = solidBrush.Color;
				// Alpha is kept; red, green and blue each go through Visual with the same shade.
				createdBrush = TUISolidBrush.Create(TUIColor.FromArgb(color.A, Visual(color.R, shade), Visual(color.G, shade), Visual(color.B, shade)));
				return createdBrush;
			}
			return brush;
		}

		/// <summary>
		/// Cube drawn as front, top and side faces; depth is adjustValue/21600 of the shorter side
		/// (default 5400, a quarter). The top face is lightened and the side face darkened through
		/// GetShadedBrush.
		/// </summary>
		internal TUIRectangle AddLineItem()
		{
			double minSize = Math.Min(Admins.Width, Admins.Height);
			double depth = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * minSize / 21600.0;

			TPointF[] front = new TPointF[4];
			front[0] = new TPointF(Admins.Left, Admins.Top + depth);
			front[1] = new TPointF(Admins.Right - depth, Admins.Top + depth);
			front[2] = new TPointF(Admins.Right - depth, Admins.Bottom);
			front[3] = new TPointF(Admins.Left, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref front, Admins, BodyBlock);

			TPointF[] top = new TPointF[4];
			top[0] = new TPointF(Admins.Left, Admins.Top + depth);
			top[1] = new TPointF(Admins.Right - depth, Admins.Top + depth);
			top[2] = new TPointF(Admins.Right, Admins.Top);
			top[3] = new TPointF(Admins.Left + depth, Admins.Top);
			SocketProxy.BookmarkAdded(ref top, Admins, BodyBlock);

			TPointF[] side = new TPointF[4];
			side[0] = new TPointF(Admins.Right - depth, Admins.Top + depth);
			side[1] = new TPointF(Admins.Right, Admins.Top);
			side[2] = new TPointF(Admins.Right, Admins.Bottom - depth);
			side[3] = new TPointF(Admins.Right - depth, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref side, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				// The front face is drawn first, so the shaded faces are painted after it along
				// their shared edges.
				LockSlim.TestUpdateAll(pen, brush, front, DateOnlyString);

				TUIBrush topShade = null;
				try
				{
					TUIBrush topBrush = GetShadedBrush(brush, ref topShade, 1, DummyThis.TestField1);
					LockSlim.TestUpdateAll(pen, topBrush, top, DateOnlyString);
				}
				finally
				{
					// Only a brush created by GetShadedBrush is disposed here; the shared fill
					// brush stays owned by its using block.
					if (topShade != null) topShade.Dispose();
				}

				TUIBrush sideShade = null;
				try
				{
					TUIBrush sideBrush = GetShadedBrush(brush, ref sideShade, -1, DummyThis.TestField1);
					LockSlim.TestUpdateAll(pen, sideBrush, side, DateOnlyString);
				}
				finally
				{
					if (sideShade != null) sideShade.Dispose();
				}
			}

			// The text fills the front face.
			TUIRectangle textRect = new TUIRectangle(Admins.Left, Admins.Top + depth, Admins.Width - depth, Admins.Height - depth);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Bevelled rectangle: when DummyThis.TestField1 is zero, a central face framed by four
		/// trapezoids, each with its own shading; otherwise a plain rectangle. Depth is
		/// adjustValue/21600 of the shorter side (default 2700, an eighth).
		/// </summary>
		internal TUIRectangle DefaultSort()
		{
			double minSize = Math.Min(Admins.Width, Admins.Height);
			double depth = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * minSize / 21600.0;

			if (DummyThis.TestField1 == 0)
			{
				TPointF[] face = new TPointF[4];
				face[0] = new TPointF(Admins.Left + depth, Admins.Top + depth);
				face[1] = new TPointF(Admins.Right - depth, Admins.Top + depth);
				face[2] = new TPointF(Admins.Right - depth, Admins.Bottom - depth);
				face[3] = new TPointF(Admins.Left + depth, Admins.Bottom - depth);
				SocketProxy.BookmarkAdded(ref face, Admins, BodyBlock);

				TPointF[] top = new TPointF[4];
				top[0] = new TPointF(Admins.Left, Admins.Top);
				top[1] = new TPointF(Admins.Right, Admins.Top);
				top[2] = new TPointF(Admins.Right - depth, Admins.Top + depth);
				top[3] = new TPointF(Admins.Left + depth, Admins.Top + depth);
				SocketProxy.BookmarkAdded(ref top, Admins, BodyBlock);

				TPointF[] right = new TPointF[4];
				right[0] = new TPointF(Admins.Right, Admins.Top);
				right[1] = new TPointF(Admins.Right, Admins.Bottom);
				right[2] = new TPointF(Admins.Right - depth, Admins.Bottom - depth);
				right[3] = new TPointF(Admins.Right - depth, Admins.Top + depth);
				SocketProxy.BookmarkAdded(ref right, Admins, BodyBlock);

				TPointF[] bottom = new TPointF[4];
				bottom[0] = new TPointF(Admins.Right, Admins.Bottom);
				bottom[1] = new TPointF(Admins.Left, Admins.Bottom);
				bottom[2] = new TPointF(Admins.Left + depth, Admins.Bottom - depth);
				bottom[3] = new TPointF(Admins.Right - depth, Admins.Bottom - depth);
				SocketProxy.BookmarkAdded(ref bottom, Admins, BodyBlock);

				TPointF[] left = new TPointF[4];
				left[0] = new TPointF(Admins.Left, Admins.Bottom);
				left[1] = new TPointF(Admins.Left, Admins.Top);
				left[2] = new TPointF(Admins.Left + depth, Admins.Top + depth);
				left[3] = new TPointF(Admins.Left + depth, Admins.Bottom - depth);
				SocketProxy.BookmarkAdded(ref left, Admins, BodyBlock);

				using (TUIBrush brush = GetReader())
				using (TUIPen pen = EnumDiffNumber())
				{
					// The face is unshaded, the top is lightened with shade 1, the right darkened
					// with -2, the bottom darkened with -1 and the left lightened with 2.
					LockSlim.TestUpdateAll(pen, brush, face, DateOnlyString);

					TUIBrush topShade = null;
					try
					{
						TUIBrush topBrush = GetShadedBrush(brush, ref topShade, 1, DummyThis.TestField1);
						LockSlim.TestUpdateAll(pen, topBrush, top, DateOnlyString);
					}
					finally
					{
						if (topShade != null) topShade.Dispose();
					}

					TUIBrush rightShade = null;
					try
					{
						TUIBrush rightBrush = GetShadedBrush(brush, ref rightShade, -2, DummyThis.TestField1);
						LockSlim.TestUpdateAll(pen, rightBrush, right, DateOnlyString);
					}
					finally
					{
						if (rightShade != null) rightShade.Dispose();
					}

					TUIBrush bottomShade = null;
					try
					{
						TUIBrush bottomBrush = GetShadedBrush(brush, ref bottomShade, -1);
						LockSlim.TestUpdateAll(pen, bottomBrush, bottom, DateOnlyString);
					}
					finally
					{
						if (bottomShade != null) bottomShade.Dispose();
					}

					TUIBrush leftShade = null;
					try
					{
						TUIBrush leftBrush = GetShadedBrush(brush, ref leftShade, 2);
						LockSlim.TestUpdateAll(pen, leftBrush, left, DateOnlyString);
					}
					finally
					{
						if (leftShade != null) leftShade.Dispose();
					}
				}
			}
			else
			{
				TPointF[] points = new TPointF[4];
				points[0] = new TPointF(Admins.Left, Admins.Top);
				points[1] = new TPointF(Admins.Right, Admins.Top);
				points[2] = new TPointF(Admins.Right, Admins.Bottom);
				points[3] = new TPointF(Admins.Left, Admins.Bottom);

				using (TUIBrush brush = GetReader())
				using (TUIPen pen = EnumDiffNumber())
				{
					LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
				}
			}

			// The text area is the central face, whichever branch drew the shape.
			TUIRectangle textRect = new TUIRectangle(Admins.Left + depth, Admins.Top + depth, Admins.Width - 2 * depth, Admins.Height - 2 * depth);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Rectangle with its bottom-right corner folded, where fold is 1 - adjustValue/21600 of
		/// each dimension. Example: the default 18900 gives 0.125, so an 80x40 shape folds 10 wide
		/// and 5 high.
		/// </summary>
		internal TUIRectangle RaiseCompleted()
		{
			double fold = 1 - BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0;
			double foldX = fold * Admins.Width;
			double foldY = fold * Admins.Height;

			TPointF[] page = new TPointF[5];
			page[0] = new TPointF(Admins.Left, Admins.Top);
			page[1] = new TPointF(Admins.Right, Admins.Top);
			page[2] = new TPointF(Admins.Right, Admins.Bottom - foldY);
			page[3] = new TPointF(Admins.Right - foldX, Admins.Bottom);
			page[4] = new TPointF(Admins.Left, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref page, Admins, BodyBlock);

			// The flap is a curve from the cut on the right edge, then a straight piece back to
			// the cut on the bottom edge, written as a triple of repeated points.
			TPointF[] corner = new TPointF[7];
			corner[0] = new TPointF(Admins.Right, Admins.Bottom - foldY);
			corner[1] = new TPointF(Admins.Right - foldX * 2 / 4, Admins.Bottom - foldY * 3 / 4);
			corner[2] = new TPointF(Admins.Right - foldX * 3 / 4, Admins.Bottom - foldY * 7 / 8);
			corner[3] = new TPointF(Admins.Right - foldX * 3 / 4, Admins.Bottom - foldY);
			corner[4] = corner[3];
			corner[5] = new TPointF(Admins.Right - foldX, Admins.Bottom);
			corner[6] = corner[5];
			SocketProxy.BookmarkAdded(ref corner, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, page, DateOnlyString);
				// The flap is drawn darker than the page, and only when ReadOffQueue allows.
				if (ReadOffQueue(brush != null))
				{
					TUIBrush shade = null;
					try
					{
						TUIBrush cornerBrush = GetShadedBrush(brush, ref shade, -1);
						LockSlim.ModifyBy(pen, cornerBrush, corner, DateOnlyString);
					}
					finally
					{
						if (shade != null) shade.Dispose();
					}
				}
			}

			// The text area ends above the fold.
			TUIRectangle textRect = new TUIRectangle(Admins.Left, Admins.Top, Admins.Width, Admins.Height - foldY);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Face with two eyes and a mouth; the mouth's depth is smile = (adjustValue - 16500)/10000
		/// of the height. Example: the default 17400 on a 100-high face gives 9, a mouth whose
		/// middle hangs 9 below its ends; 16500 gives a flat line and smaller values arch it
		/// upward.
		/// </summary>
		internal TUIRectangle MakeShort()
		{
			double smile = (BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * Admins.Height;
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			TPointF[] face = GetEllipsePoints(Admins.X, Admins.Y, rx, ry);

			// The eyes are ellipses with 2/17 of the face radii, placed at fixed fractions of the
			// bounds.
			double eyeRx = rx * 2 / 17;
			double eyeRy = ry * 2 / 17;
			TPointF[] leftEye = GetEllipsePoints(Admins.X + Admins.Width * 0.2903225806451613, Admins.Y + Admins.Height * 0.29411764705882354, eyeRx, eyeRy);
			TPointF[] rightEye = new TPointF[leftEye.Length];
			for (int i = 0; i < leftEye.Length; i++)
			{
				// The right eye mirrors the left across the vertical centre line: x becomes Left +
				// Right - x.
				rightEye[i] = new TPointF(Admins.Left + Admins.Right - leftEye[i].X, leftEye[i].Y);
			}
			SocketProxy.BookmarkAdded(ref leftEye, Admins, BodyBlock);
			SocketProxy.BookmarkAdded(ref rightEye, Admins, BodyBlock);

			double mouthInset = Admins.Width / 4;
			double mouthStart = smile < 0 ? Admins.Left + mouthInset : Admins.Right - mouthInset;
			TPointF[] mouth = new TPointF[7];
			mouth[0] = new TPointF(mouthStart, Admins.Top + Admins.Height * 3 / 4);
			int firstQuadrant = smile < 0 ? 0 : 2;
			int secondQuadrant = smile < 0 ? 1 : 3;
			AddQuarterArc(mouth, 1, Admins.Width / 2 - mouthInset, Math.Abs(smile), firstQuadrant);
			AddQuarterArc(mouth, 4, Admins.Width / 2 - mouthInset, Math.Abs(smile), secondQuadrant);
			// Pins the first control point onto the mouth's start and the last control point onto
			// its end point.
			mouth[1] = mouth[0];
			mouth[mouth.Length - 2] = mouth[mouth.Length - 1];
			SocketProxy.BookmarkAdded(ref mouth, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, face, DateOnlyString);
				// The mouth and eyes are drawn only when ReadOffQueue allows; the mouth has no
				// fill and the eyes use a darkened brush.
				if (ReadOffQueue(brush != null))
				{
					LockSlim.ModifyBy(pen, null, mouth, DateOnlyString);
					TUIBrush shade = null;
					try
					{
						TUIBrush eyeBrush = GetShadedBrush(brush, ref shade, -1);
						LockSlim.ModifyBy(pen, eyeBrush, leftEye, DateOnlyString);
						LockSlim.ModifyBy(pen, eyeBrush, rightEye, DateOnlyString);
					}
					finally
					{
						if (shade != null) shade.Dispose();
					}
				}
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Ring: an outer ellipse filling the bounds and an inner ellipse with radii of ratio = 0.5
		/// - adjustValue/21600 of each dimension, sharing its centre. Example: the default 5400
		/// gives 0.25, a hole with half the outer radii.
		/// </summary>
		internal TUIRectangle ToUInt32()
		{
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			double ratio = 0.5 - BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double innerRx = ratio * Admins.Width;
			double innerRy = ratio * Admins.Height;
			TPointF[] outer = GetEllipsePoints(Admins.X, Admins.Y, rx, ry);
			TPointF[] inner = GetEllipsePoints(Admins.X + rx - innerRx, Admins.Y + ry - innerRy, innerRx, innerRy);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				// How the hole is produced depends on the clipping mode. Include adds the outer
				// ellipse and excludes the inner one, Exclude draws nothing, and plain drawing
				// excludes the inner ellipse while filling the outer one, then strokes the inner
				// edge.
				switch (DateOnlyString)
				{
					case TClippingStyle.Include:
						LockSlim.ModifyBy(pen, brush, outer, DateOnlyString);
						LockSlim.ModifyBy(pen, brush, inner, TClippingStyle.Exclude);
						break;
					case TClippingStyle.Exclude:
						break;
					default:
						// CreateNodes and GetModuleList are called as a pair around the excluded
						// drawing, and the finally block keeps the pair balanced if a call throws.
						LockSlim.CreateNodes();
						try
						{
							LockSlim.ModifyBy(pen, brush, inner, TClippingStyle.Exclude);
							LockSlim.ModifyBy(pen, brush, outer, DateOnlyString);
						}
						finally
						{
							LockSlim.GetModuleList();
						}
						// After the pair closes, the inner edge is stroked with no fill so the
						// hole gets an outline.
						LockSlim.ModifyBy(pen, null, inner, DateOnlyString);
						break;
				}
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Circle with a diagonal bar. The ring is adjustValue/21600*2 of the radius thick (default
		/// 2400, about 0.22), and the bar is a parallelogram from top-left to bottom-right whose
		/// corner insets are 2/3 of the ring thickness.
		/// </summary>
		internal TUIRectangle AutoPersist()
		{
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			double thickness = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
			double innerRx = (1 - thickness) * Admins.Width / 2;
			double innerRy = (1 - thickness) * Admins.Height / 2;
			TPointF[] outer = GetEllipsePoints(Admins.X, Admins.Y, rx, ry);
			TPointF[] inner = GetEllipsePoints(Admins.X + rx - innerRx, Admins.Y + ry - innerRy, innerRx, innerRy);

			TPointF[] bar = new TPointF[4];
			double barX = (rx - innerRx) * 2 / 3;
			double barY = (ry - innerRy) * 2 / 3;
			bar[0] = new TPointF(Admins.Left + barX, Admins.Top);
			bar[1] = new TPointF(Admins.Right, Admins.Bottom - barY);
			bar[2] = new TPointF(Admins.Right - barX, Admins.Bottom);
			bar[3] = new TPointF(Admins.Left, Admins.Top + barY);
			SocketProxy.BookmarkAdded(ref bar, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				switch (DateOnlyString)
				{
					case TClippingStyle.Include:
						LockSlim.ModifyBy(pen, brush, outer, DateOnlyString);
						LockSlim.ModifyBy(pen, brush, inner, TClippingStyle.Exclude);
						break;
					case TClippingStyle.Exclude:
						break;
					// Plain drawing takes three bracketed passes: the ring with the hole excluded,
					// the inner outline with the bar excluded, then the bar limited to the inner
					// ellipse, so the bar shows only inside the hole.
					default:
						LockSlim.CreateNodes();
						try
						{
							LockSlim.ModifyBy(pen, brush, inner, TClippingStyle.Exclude);
							LockSlim.ModifyBy(pen, brush, outer, DateOnlyString);
						}
						finally
						{
							LockSlim.GetModuleList();
						}

						LockSlim.CreateNodes();
						try
						{
							// The bar is passed with the canvas's ToolbarOrder brush and Exclude,
							// so the inner outline is not stroked across the bar.
							LockSlim.TestUpdateAll(pen, LockSlim.ToolbarOrder, bar, TClippingStyle.Exclude);
							LockSlim.ModifyBy(pen, null, inner, DateOnlyString);
						}
						finally
						{
							LockSlim.GetModuleList();
						}

						LockSlim.CreateNodes();
						try
						{
							// The inner ellipse, passed with Include, limits the bar fill that
							// follows to the hole.
							LockSlim.ModifyBy(pen, LockSlim.ToolbarOrder, inner, TClippingStyle.Include);
							LockSlim.TestUpdateAll(pen, brush, bar, DateOnlyString);
						}
						finally
						{
							LockSlim.GetModuleList();
						}
						break;
				}
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Symmetric 25-point outline: the left half is given as fixed fractions of the bounds and
		/// the right half is its mirror image.
		/// </summary>
		internal TUIRectangle ConnectSslTo()
		{
			TPointF[] points = new TPointF[25];
			points[0] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Bottom);
			points[1] = points[0];
			points[2] = new TPointF(Admins.Left + Admins.Width / 40, Admins.Top + Admins.Height * 17 / 48);
			points[3] = points[2];
			points[4] = new TPointF(Admins.Left, Admins.Top + Admins.Height * 13 / 48);
			points[5] = new TPointF(Admins.Left + Admins.Width * 0 / 80, Admins.Top + Admins.Height * 8 / 48);
			points[6] = new TPointF(Admins.Left + Admins.Width * 7 / 80, Admins.Top + Admins.Height * 3 / 48);
			points[7] = new TPointF(Admins.Left + Admins.Width * 14 / 80, Admins.Top);
			points[8] = new TPointF(Admins.Left + Admins.Width / 4, Admins.Top);
			points[9] = new TPointF(Admins.Left + Admins.Width / 4, Admins.Top);
			points[10] = new TPointF(Admins.Left + Admins.Width / 4, Admins.Top);
			points[11] = new TPointF(Admins.Left + Admins.Width * 64 / 160, Admins.Top);
			points[12] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Top + Admins.Height * 5 / 48);

			// Indices 13 to 24 mirror indices 11 down to 0 across the vertical centre, so
			// points[24] repeats points[0], which lies on the centre line and closes the path.
			for (int i = (points.Length + 1) / 2; i < points.Length; i++)
			{
				points[i] = new TPointF(Admins.Left + Admins.Right - points[points.Length - 1 - i].X, points[points.Length - 1 - i].Y);
			}
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X + Admins.Width / 4, Admins.Y + Admins.Height / 8, Admins.Width / 2, Admins.Height / 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Closed 11-point zigzag polygon at fixed fractions of a 58 by 44 grid scaled to the
		/// bounds.
		/// </summary>
		internal TUIRectangle GetSpan()
		{
			TPointF[] points = new TPointF[11];
			points[0] = new TPointF(Admins.Left, Admins.Top + Admins.Height * 8 / 44);
			points[1] = new TPointF(Admins.Left + Admins.Width * 22.8 / 58, Admins.Top);
			points[2] = new TPointF(Admins.Left + Admins.Width * 34.5 / 58, Admins.Top + Admins.Height * 12.2 / 44);
			points[3] = new TPointF(Admins.Left + Admins.Width * 29.8 / 58, Admins.Top + Admins.Height * 13.9 / 44);
			points[4] = new TPointF(Admins.Left + Admins.Width * 44.5 / 58, Admins.Top + Admins.Height * 24.4 / 44);
			points[5] = new TPointF(Admins.Left + Admins.Width * 39.6 / 58, Admins.Top + Admins.Height * 26.1 / 44);
			points[6] = new TPointF(Admins.Right, Admins.Bottom);
			points[7] = new TPointF(Admins.Left + Admins.Width * 26.9 / 58, Admins.Top + Admins.Height * 30.2 / 44);
			points[8] = new TPointF(Admins.Left + Admins.Width * 32.6 / 58, Admins.Top + Admins.Height * 28.2 / 44);
			points[9] = new TPointF(Admins.Left + Admins.Width * 13.5 / 58, Admins.Top + Admins.Height * 19.6 / 44);
			points[10] = new TPointF(Admins.Left + Admins.Width * 20.3 / 58, Admins.Top + Admins.Height * 17 / 44);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X + Admins.Width * 13 / 32, Admins.Y + Admins.Height / 2.96, Admins.Width * 0.245, Admins.Height / 3.2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Rotates source about (centerX, centerY) by angle into dest, which must be at least as
		/// long as source. The cross terms are scaled by scaleX and scaleY so a rotation in a
		/// non-square box follows its aspect ratio. Example: with both scales 1, a point 10 right
		/// of the centre rotated by π/2 lands 10 below it.
		/// </summary>
		private static void RotatePoints(TPointF[] source, ref TPointF[] dest, double centerX, double centerY, double angle, double scaleY, double scaleX)
		{
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);
			for (int i = 0; i < source.Length; i++)
			{
				dest[i].X = centerX + (source[i].X - centerX) * cos - (source[i].Y - centerY) * sin * scaleX;
				dest[i].Y = centerY + (source[i].X - centerX) * sin * scaleY + (source[i].Y - centerY) * cos;
			}
		}

		/// <summary>
		/// Sun: a central ellipse inset by adjustValue/21600 (default 5400, a quarter) of each
		/// dimension, plus eight triangular rays, the first pointing up and the others rotated in
		/// steps of 45 degrees.
		/// </summary>
		internal TUIRectangle AddData()
		{
			double adjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double rx = (0.5 - adjust) * Admins.Width;
			double ry = (0.5 - adjust) * Admins.Height;
			double gapX = adjust * Admins.Width;
			double gapY = adjust * Admins.Height;
			TPointF[] sun = GetEllipsePoints(Admins.X + gapX, Admins.Y + gapY, rx, ry);

			TPointF[] ray = new TPointF[3];
			ray[0] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Top);
			ray[1] = new TPointF(Admins.Left + Admins.Width / 2 - rx / 4, Admins.Top + gapY * 4 / 5);
			ray[2] = new TPointF(Admins.Left + Admins.Width / 2 + rx / 4, Admins.Top + gapY * 4 / 5);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, sun, DateOnlyString);
				LockSlim.TestUpdateAll(pen, brush, ray, DateOnlyString);

				TPointF[] rotatedRay = new TPointF[3];
				// A zero width or height sets the matching scale to 0 instead of dividing by zero.
				double scaleY = Admins.Width > 0 ? Admins.Height / Admins.Width : 0;
				double scaleX = Admins.Height > 0 ? Admins.Width / Admins.Height : 0;
				for (int i = 1; i < 8; i++)
				{
					double angle = i * Math.PI / 4;
					RotatePoints(ray, ref rotatedRay, Admins.Left + Admins.Width / 2, Admins.Top + Admins.Height / 2, angle, scaleY, scaleX);
					LockSlim.TestUpdateAll(pen, brush, rotatedRay, DateOnlyString);
				}
			}
			// The text sits in the central ellipse, inset by a third of its radii.
			return new TUIRectangle(Admins.X + gapX + rx / 3, Admins.Y + gapY + ry / 3, Admins.Width - 2 * gapX - 2 * rx / 3, Admins.Height - 2 * gapY - 2 * ry / 3);
		}

		/// <summary>
		/// Crescent: an outer half-ellipse from the bottom-right corner round the left side to the
		/// top-right corner, then an inner curve back to the bottom whose depth is 1 -
		/// adjustValue/21600 of the width (default 10800, a half).
		/// </summary>
		internal TUIRectangle GetCompilation()
		{
			double adjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double innerRx = (1 - adjust) * Admins.Width;
			double rx = Admins.Width;
			double ry = Admins.Height / 2;

			TPointF[] points = new TPointF[13];
			points[0] = new TPointF(Admins.Left + rx, Admins.Bottom);
			AddQuarterArc(points, 1, rx, ry, 3);
			AddQuarterArc(points, 4, rx, ry, 0);
			AddQuarterArc(points, 7, innerRx, ry, 1);
			AddQuarterArc(points, 10, innerRx, ry, 2);

			// The inner arcs are first built bulging to the right of the top-right corner;
			// reflecting points 7 onward about that corner's x turns them inward, which cuts out
			// the crescent.
			double mirrorX = points[6].X;
			for (int i = 7; i < points.Length; i++)
			{
				points[i].X = 2 * mirrorX - points[i].X;
			}
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X + rx / 6, Admins.Y + Admins.Height / 4, Admins.Width - innerRx - rx / 6, Admins.Height / 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Arc connector: a quarter ellipse spanning the bounds, its quadrant chosen from the
		/// flipped corners, closed into a wedge when there is a fill, with arrowheads from the
		/// shape options.
		/// </summary>
		internal TUIRectangle TestObjectId()
		{
			double x1 = BodyBlock.FlipH ? Admins.Right : Admins.Left;
			double x2 = BodyBlock.FlipH ? Admins.Left : Admins.Right;
			double y1 = BodyBlock.FlipV ? Admins.Bottom : Admins.Top;
			double y2 = BodyBlock.FlipV ? Admins.Top : Admins.Bottom;

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				// With a brush, three copies of (x1, y2) are appended as one straight triple, so
				// the fill closes through that corner as a wedge.
				int extraPoints = brush != null ? 3 : 0;
				TPointF[] points = new TPointF[4 + extraPoints];

				// Example: with no flips x1 <= x2 and y2 > y1, so quadrant 1 starts at (x1, y1)
				// and sweeps to (x1 + Width, y1 + Height).
				int quadrant = 0;
				if (x1 <= x2)
				{
					if (y2 > y1) quadrant = 1; else quadrant = 2;
				}
				else if (y2 > y1) quadrant = 0;
				else quadrant = 3;

				if (quadrant == 1 || quadrant == 3) points[0] = new TPointF(x1, y1);
				else points[0] = new TPointF(x2, y2);

				AddQuarterArc(points, 1, Admins.Width, Admins.Height, quadrant);
				if (extraPoints > 0)
				{
					points[4] = new TPointF(x1, y2);
					points[5] = new TPointF(x1, y2);
					points[6] = new TPointF(x1, y2);
				}
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);

				// The start arrow aims horizontally from (x2, y1) toward (x1, y1), and the end
				// arrow vertically from (x2, y1) toward (x2, y2).
				TArrowStyle style = (TArrowStyle)BodyBlock.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
				if (style != 0)
				{
					long size = BodyBlock.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
					double length = GetArrowLength(size);
					size = BodyBlock.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
					double width = GetArrowWidth(size);
					DrawArrow(LockSlim, pen, x2, y1, x1, y1, style, length, width, DateOnlyString);
				}

				style = (TArrowStyle)BodyBlock.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
				if (style != 0)
				{
					long size = BodyBlock.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
					double length = GetArrowLength(size);
					size = BodyBlock.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
					double width = GetArrowWidth(size);
					DrawArrow(LockSlim, pen, x2, y1, x2, y2, style, length, width, DateOnlyString);
				}
			}
			return Admins;
		}

		/// <summary>
		/// Rounded rectangle like PlusRegister1, but traced counter-clockwise with the opposite
		/// quadrant arcs, so each corner curves inward toward the centre; the text is inset by two
		/// thirds of the radius.
		/// </summary>
		internal TUIRectangle TestOneSecond()
		{
			double roundness = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
			double radius = Math.Min(Admins.Width, Admins.Height) / 2 * roundness;
			TPointF[] points = new TPointF[25];
			points[0] = new TPointF(Admins.Right - radius, Admins.Y);
			AddSide(points, 1, radius, 2, -(Admins.Width - 2 * radius), 0);
			AddSide(points, 7, radius, 1, 0, Admins.Height - 2 * radius);
			AddSide(points, 13, radius, 0, Admins.Width - 2 * radius, 0);
			AddSide(points, 19, radius, 3, 0, -(Admins.Height - 2 * radius));

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}
			return new TUIRectangle(Admins.X + radius * 2 / 3, Admins.Y + radius * 2 / 3, Admins.Width - 2 * radius * 2 / 3, Admins.Height - 2 * radius * 2 / 3);
		}

		/// <summary>
		/// Appends a callout pointer to the top or bottom edge: a line to the pointer base, a line
		/// to the tip and a line back to the edge. The base covers 1/6 to 5/12 of the width, or
		/// 7/12 to 5/6 when the tip lies right of centre, and its ends are swapped on the bottom
		/// edge because that edge is traced right to left.
		/// </summary>
		internal static void HasClaim(List<TPointF> points, TUIRectangle coords, double tipX, double tipY, bool atTop)
		{
			double x1 = tipX > coords.Width / 2 ? coords.X + coords.Width * 7 / 12 : coords.X + coords.Width / 6;
			double x2 = tipX > coords.Width / 2 ? coords.X + coords.Width * 5 / 6 : coords.X + coords.Width * 5 / 12;
			if (!atTop)
			{
				double tmp = x1;
				x1 = x2;
				x2 = tmp;
			}
			double y = atTop ? coords.Y : coords.Bottom;

			AddLineTo(points, x1, y);
			AddLineTo(points, coords.X + tipX, coords.Y + tipY);
			AddLineTo(points, x2, y);
		}

		/// <summary>
		/// Side-edge counterpart of HasClaim: the base covers 1/6 to 5/12 of the height, or 7/12 to
		/// 5/6 when the tip is below centre, reversed on the left edge, which is traced bottom to
		/// top.
		/// </summary>
		internal static void GetSerializer(List<TPointF> points, TUIRectangle coords, double tipX, double tipY, bool atRight)
		{
			double y1 = tipY > coords.Height / 2 ? coords.Y + coords.Height * 7 / 12 : coords.Y + coords.Height / 6;
			double y2 = tipY > coords.Height / 2 ? coords.Y + coords.Height * 5 / 6 : coords.Y + coords.Height * 5 / 12;
			if (!atRight)
			{
				double tmp = y1;
				y1 = y2;
				y2 = tmp;
			}
			double x = atRight ? coords.Right : coords.X;

			AddLineTo(points, x, y1);
			AddLineTo(points, coords.X + tipX, coords.Y + tipY);
			AddLineTo(points, x, y2);
		}

		/// <summary>
		/// Classifies a tip point, given relative to the top-left of coords, by the box side it
		/// lies beyond, using the diagonals through the centre: EnumNames above, Opportunities
		/// right, ParentModels below, InitArray left and GridFileInfo inside.
		/// </summary>
		internal static AllQualifier HtmlDecode(TUIRectangle coords, double x, double y)
		{
			// A zero height would make the aspect ratio divide by zero, so only above versus not
			// above is decided.
			if (coords.Height == 0)
			{
				if (y < 0) return AllQualifier.EnumNames;
				return AllQualifier.ParentModels;
			}

			double ratio = coords.Width / coords.Height;
			if (x >= 0 && x <= coords.Width && y >= 0 && y <= coords.Height) return AllQualifier.GridFileInfo;

			x -= coords.Width / 2;
			y -= coords.Height / 2;
			// Example: a 100x50 box (ratio 2) and tip (50, -10) give a centred x of 0 and y of
			// -35; 0 >= 70 fails and 0 >= -70 holds, so the tip is above.
			if (x >= -y * ratio)
			{
				if (x >= y * ratio) return AllQualifier.Opportunities;
				return AllQualifier.ParentModels;
			}
			if (x >= y * ratio) return AllQualifier.EnumNames;
			return AllQualifier.InitArray;
		}

		/// <summary>
		/// Rectangular callout with a pointer. The tip comes from adjustValue and adjust2Value as
		/// fractions of 21600 of the size (defaults 1350 and 25920, below the shape), and the
		/// pointer goes into whichever edge HtmlDecode picks while the outline is traced clockwise.
		/// </summary>
		internal TUIRectangle AddPartCommand(bool rounded)
		{
			long defaultTipX = 1350;
			long defaultTipY = 25920;
			// Example: a 160x100 shape with the defaults gives tipX = 10 and tipY = 120, which is
			// 20 below the bottom edge.
			double tipX = (int)BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultTipX) * Admins.Width / 21600.0;
			double tipY = (int)BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultTipY) * Admins.Height / 21600.0;
			if (BodyBlock.FlipH) tipX = Admins.Width - tipX;
			if (BodyBlock.FlipV) tipY = Admins.Height - tipY;

			double radius = 0;
			if (rounded)
			{
				// The fixed roundness equals the 3424/10800 default used by GetNames.
				double roundness = 0.31703703703703706;
				radius = Math.Min(Admins.Width, Admins.Height) / 2 * roundness;
			}

			// A tip inside the box (GridFileInfo) adds no pointer and leaves a plain or rounded
			// rectangle.
			AllQualifier tipSide = HtmlDecode(Admins, tipX, tipY);
			List<TPointF> points = new List<TPointF>();
			points.Add(new TPointF(Admins.X + radius, Admins.Y));
			if (tipSide == AllQualifier.EnumNames) HasClaim(points, Admins, tipX, tipY, true);
			AddCorner(points, Admins.Right, Admins.Y, radius, 1);
			if (tipSide == AllQualifier.Opportunities) GetSerializer(points, Admins, tipX, tipY, true);
			AddCorner(points, Admins.Right, Admins.Bottom, radius, 2);
			if (tipSide == AllQualifier.ParentModels) HasClaim(points, Admins, tipX, tipY, false);
			AddCorner(points, Admins.Left, Admins.Bottom, radius, 3);
			if (tipSide == AllQualifier.InitArray) GetSerializer(points, Admins, tipX, tipY, false);
			AddCorner(points, Admins.X, Admins.Y, radius, 0);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				TPointF[] path = points.ToArray();
				LockSlim.ModifyBy(pen, brush, path, DateOnlyString);
			}
			return new TUIRectangle(Admins.X + radius / 3, Admins.Y + radius / 3, Admins.Width - 2 * radius / 3, Admins.Height - 2 * radius / 3);
		}

		/// <summary>
		/// Block arrow pointing right, or left with pointsLeft. headX is where the head starts, as
		/// adjustValue/21600 of the width; both defaults put it three quarters of the width from
		/// the tail. shaftY is the shaft's inset from top and bottom (adjust2Value, default 5400).
		/// </summary>
		internal TUIRectangle AddUIElement(bool pointsLeft)
		{
			long defaultAdjust = pointsLeft ? 5400 : 16200;
			double headX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			double shaftY = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Admins.Height / 21600.0;
			double textShift = 0;
			if (pointsLeft)
			{
				textShift = 1;
				headX = Admins.Width - headX;
			}

			TPointF[] points = new TPointF[7];
			// The arrow is mirrored when exactly one of pointsLeft and FlipH is set.
			TestMethod1(ref points, 0, 1, Admins, headX, shaftY, pointsLeft ^ BodyBlock.FlipH);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headInset = 0;
			double headLength = Admins.Width - headX;
			// headInset is how far the head's slanted edge lies past the head base at the shaft
			// line. Example: height 100, shaftY 25 and a head length of 25 give 12.5, so the text
			// may reach that far into the head.
			if (Admins.Height > 0) headInset = shaftY * headLength / (Admins.Height / 2);

			// For a left arrow, textShift moves the box past the head so it still starts where the
			// head's slant meets the shaft.
			TUIRectangle textRect = new TUIRectangle(Admins.Left + textShift * (headLength - headInset), Admins.Top + shaftY, headX + headInset, Admins.Height - shaftY * 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Writes a seven-point block arrow starting at start and moving by step, so a negative
		/// step writes it backwards; flip mirrors it horizontally. Order: tail at shaft top, head
		/// base top, head corner, tip, head corner, head base bottom, tail at shaft bottom.
		/// </summary>
		internal static void TestMethod1(ref TPointF[] points, int start, int step, TUIRectangle coords, double headX, double shaftY, bool flip)
		{
			double x1 = flip ? coords.Right : coords.Left;
			double x2 = flip ? coords.Left : coords.Right;
			double y1 = coords.Top;
			double y2 = coords.Bottom;
			if (flip) headX = -headX;

			// The guard lets a backward fill begin one past the array end (start = Length, step
			// -1): the tail point is skipped and the other six land below it. ToExpression and
			// BinaryWrite use this to join arrows into one outline.
			if (start < points.Length) points[start] = new TPointF(x1, y1 + shaftY);
			points[start + step] = new TPointF(x1 + headX, y1 + shaftY);
			points[start + 2 * step] = new TPointF(x1 + headX, y1);
			points[start + 3 * step] = new TPointF(x2, y1 + coords.Height / 2);
			points[start + 4 * step] = new TPointF(x1 + headX, y2);
			points[start + 5 * step] = new TPointF(x1 + headX, y2 - shaftY);
			points[start + 6 * step] = new TPointF(x1, y2 - shaftY);
		}

		/// <summary>
		/// Vertical block arrow pointing down, or up with pointsUp; shaftX (adjust2Value) is the
		/// shaft's inset from each side and headY (adjustValue) is where the head begins.
		/// </summary>
		internal TUIRectangle OpenBlock(bool pointsUp)
		{
			long defaultAdjust = pointsUp ? 5400 : 16200;
			double shaftX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Admins.Width / 21600.0;
			double headY = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Height / 21600.0;
			double textShift = 0;
			if (pointsUp)
			{
				textShift = 1;
				headY = Admins.Height - headY;
			}

			TPointF[] points = new TPointF[7];
			ExtractHeaders(ref points, 0, 1, Admins, shaftX, headY, pointsUp ^ BodyBlock.FlipV);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headInset = 0;
			double headLength = Admins.Height - headY;
			if (Admins.Width > 0) headInset = shaftX * headLength / (Admins.Width / 2);

			TUIRectangle textRect = new TUIRectangle(Admins.Left + shaftX, Admins.Top + textShift * (headLength - headInset), Admins.Width - shaftX * 2, headY + headInset);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Vertical counterpart of TestMethod1: seven points from the shaft's top-left, round the
		/// head to the tip at the bottom centre and back up the shaft's right side; flip turns the
		/// arrow upside down.
		/// </summary>
		internal static void ExtractHeaders(ref TPointF[] points, int start, int step, TUIRectangle coords, double shaftX, double headY, bool flip)
		{
			double x1 = coords.Left;
			double x2 = coords.Right;
			double y1 = flip ? coords.Bottom : coords.Top;
			double y2 = flip ? coords.Top : coords.Bottom;
			if (flip) headY = -headY;

			if (start < points.Length) points[start] = new TPointF(x1 + shaftX, y1);
			points[start + step] = new TPointF(x1 + shaftX, y1 + headY);
			points[start + 2 * step] = new TPointF(x1, y1 + headY);
			points[start + 3 * step] = new TPointF(x1 + coords.Width / 2, y2);
			points[start + 4 * step] = new TPointF(x2, y1 + headY);
			points[start + 5 * step] = new TPointF(x2 - shaftX, y1 + headY);
			points[start + 6 * step] = new TPointF(x2 - shaftX, y1);
		}

		/// <summary>
		/// Double-headed horizontal arrow assembled in 12 slots from two TestMethod1 arrows: the
		/// right half written forward from slot 0 and the mirrored left half written backward from
		/// slot 12, meeting at slot 6.
		/// </summary>
		internal TUIRectangle ToExpression()
		{
			long defaultAdjust = 5400;
			double headX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			double shaftY = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Admins.Height / 21600.0;
			double headWidth = headX;
			headX = Admins.Width / 2 - headX;

			TPointF[] points = new TPointF[12];
			TUIRectangle half = new TUIRectangle(Admins.X + Admins.Width / 2, Admins.Y, Admins.Width / 2, Admins.Height);
			TestMethod1(ref points, 0, 1, half, headX, shaftY, false);
			half.X = Admins.X;
			// Both calls write the same point to slot 6, the shaft bottom at the centre; the left
			// arrow's tail at slot 12 is skipped, since it would repeat slot 0.
			TestMethod1(ref points, 12, -1, half, headX, shaftY, true);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headInset = 0;
			if (Admins.Height > 0) headInset = shaftY * headWidth / (Admins.Height / 2);
			// The text box spans both shafts and reaches headInset into each head.
			return new TUIRectangle(Admins.Left + (headWidth - headInset), Admins.Top + shaftY, 2 * headX + 2 * headInset, Admins.Height - shaftY * 2);
		}

		/// <summary>
		/// Double-headed vertical arrow built like ToExpression from two ExtractHeaders arrows,
		/// here with adjustValue as the shaft inset and adjust2Value as the head depth.
		/// </summary>
		internal TUIRectangle IAmSomeMethod()
		{
			long defaultAdjust = 5400;
			double shaftX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Admins.Width / 21600.0;
			double headY = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultAdjust) * Admins.Height / 21600.0;
			double headHeight = headY;
			headY = Admins.Height / 2 - headY;

			TPointF[] points = new TPointF[12];
			TUIRectangle half = new TUIRectangle(Admins.X, Admins.Y + Admins.Height / 2, Admins.Width, Admins.Height / 2);
			ExtractHeaders(ref points, 0, 1, half, shaftX, headY, false);
			half.Y = Admins.Y;
			ExtractHeaders(ref points, 12, -1, half, shaftX, headY, true);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headInset = 0;
			if (Admins.Width > 0) headInset = shaftX * headHeight / (Admins.Width / 2);
			return new TUIRectangle(Admins.Left + shaftX, Admins.Top + (headHeight - headInset), Admins.Width - shaftX * 2, 2 * headY + 2 * headInset);
		}

		/// <summary>
		/// Four-way arrow: 24 slots filled by four single arrows, top, right, bottom and left,
		/// where each arm shares a slot with the next (6, 12 and 18) and the left arm is written
		/// backward from one past the end.
		/// </summary>
		internal TUIRectangle BinaryWrite()
		{
			long shaftAdjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
			double shaftX = shaftAdjust * Admins.Width / 21600.0;
			double shaftY = shaftAdjust * Admins.Height / 21600.0;
			double headAdjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
			double headX = headAdjust * Admins.Width / 21600.0;
			double headY = headAdjust * Admins.Height / 21600.0;
			double tipAdjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
			double tipY = tipAdjust * Admins.Height / 21600.0;
			double tipX = tipAdjust * Admins.Width / 21600.0;
			// Each arm's rectangle runs from its outer edge to the central region measuring
			// centerWidth by centerHeight.
			double centerWidth = Admins.Width - 2 * headX;
			double centerHeight = Admins.Height - 2 * headY;
			double arrowHeight = Admins.Height / 2 - tipY;
			double arrowWidth = Admins.Width / 2 - tipX;

			TPointF[] points = new TPointF[24];
			TUIRectangle vertical = TUIRectangle.FromLTRB(Admins.X + shaftX, Admins.Y, Admins.Right - shaftX, (Admins.Top + Admins.Bottom - centerHeight) / 2);
			ExtractHeaders(ref points, 0, 1, vertical, headX - shaftX, arrowHeight - centerHeight / 2, true);
			TUIRectangle horizontal = TUIRectangle.FromLTRB((Admins.Left + Admins.Right + centerWidth) / 2, Admins.Y + shaftY, Admins.Right, Admins.Bottom - shaftY);
			TestMethod1(ref points, 6, 1, horizontal, arrowWidth - centerWidth / 2, headY - shaftY, false);
			// The same rectangles are moved to the opposite side for the bottom and left arms.
			vertical.Y += (Admins.Height + centerHeight) / 2;
			ExtractHeaders(ref points, 18, -1, vertical, headX - shaftX, arrowHeight - centerHeight / 2, false);
			horizontal.X -= (Admins.Width + centerWidth) / 2;
			TestMethod1(ref points, 24, -1, horizontal, arrowWidth - centerWidth / 2, headY - shaftY, true);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headInset = 0;
			if (Admins.Height > 0) headInset = (shaftX - shaftX) * tipX / (Admins.Height / 2);
			return new TUIRectangle(Admins.Left + (tipX - headInset), Admins.Top + headY, 2 * arrowWidth + 2 * headInset, Admins.Height - headY * 2);
		}

		/// <summary>
		/// Right arrow with a notched tail: the seven arrow points plus an eighth at the middle of
		/// the tail, pushed inward by notch = shaft height * head length / height.
		/// </summary>
		internal TUIRectangle UniqueImports()
		{
			long defaultAdjust = 16200;
			double headX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			double shaftY = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Admins.Height / 21600.0;

			TPointF[] points = new TPointF[8];
			TestMethod1(ref points, 0, 1, Admins, headX, shaftY, BodyBlock.FlipH);

			double headLength = Admins.Width - headX;
			double startX = BodyBlock.FlipH ? Admins.Right : Admins.Left;
			double shaftHeight = Admins.Height - 2 * shaftY;
			// Example: height 100, shaftY 25 and a head length of 25 give notch = 50 * 25 / 100 =
			// 12.5; a zero height gives no notch.
			double notch = shaftHeight * headLength;
			if (Admins.Height > 0) notch /= Admins.Height;
			else notch = 0;
			double notchX = BodyBlock.FlipH ? -notch : notch;
			points[7] = new TPointF(startX + notchX, (Admins.Top + Admins.Bottom) / 2);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headInset = 0;
			if (Admins.Height > 0) headInset = shaftY * headLength / (Admins.Height / 2);

			TUIRectangle textRect = new TUIRectangle(Admins.Left + notch, Admins.Top + shaftY, headX + headInset - notch, Admins.Height - shaftY * 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Right arrow preceded by two stripes. The arrow occupies the bounds after the first 5/32
		/// of the width, and stripes 1/32 and 1/16 of the width wide sit at the left, both as tall
		/// as the shaft.
		/// </summary>
		internal TUIRectangle OnStatusLong()
		{
			long defaultAdjust = 16200;
			double headX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			double shaftY = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Admins.Height / 21600.0;

			TPointF[] points = new TPointF[7];
			double stripesWidth = Admins.Width * 5 / 32;
			TUIRectangle arrowRect = new TUIRectangle(Admins.Left + stripesWidth, Admins.Top, Admins.Width - stripesWidth, Admins.Height);
			TestMethod1(ref points, 0, 1, arrowRect, headX - stripesWidth, shaftY, false);

			TUIRectangle stripe1 = new TUIRectangle(Admins.Left, Admins.Top + shaftY, Admins.Width / 32, Admins.Height - 2 * shaftY);
			TUIRectangle stripe2 = new TUIRectangle(Admins.Left + Admins.Width / 16, Admins.Top + shaftY, Admins.Width / 16, Admins.Height - 2 * shaftY);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);
			// The stripes are rectangles adjusted with ProcessError, while the arrow polygon goes
			// through BookmarkAdded.
			SocketProxy.ProcessError(ref stripe1, Admins, BodyBlock);
			SocketProxy.ProcessError(ref stripe2, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
				LockSlim.FalseReturnsF(brush, stripe1);
				LockSlim.NextQueueHash(pen, stripe1.Left, stripe1.Top, stripe1.Width, stripe1.Height);
				LockSlim.FalseReturnsF(brush, stripe2);
				LockSlim.NextQueueHash(pen, stripe2.Left, stripe2.Top, stripe2.Width, stripe2.Height);
			}

			double headInset = 0;
			if (Admins.Height > 0)
			{
				double headLength = Admins.Width - headX;
				headInset = shaftY * headLength / (Admins.Height / 2);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + stripesWidth, Admins.Top + shaftY, headX + headInset - stripesWidth, Admins.Height - shaftY * 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Pentagon arrow: a rectangle up to headX (adjustValue/21600 of the width, default 16200)
		/// and a point at mid-height of the right edge; the text stops halfway into the point.
		/// </summary>
		internal TUIRectangle TranslateFlag()
		{
			long defaultAdjust = 16200;
			double headX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			TPointF[] points = new TPointF[5];
			points[0] = new TPointF(Admins.Left, Admins.Top);
			points[1] = new TPointF(Admins.Left + headX, Admins.Top);
			points[2] = new TPointF(Admins.Right, Admins.Top + Admins.Height / 2);
			points[3] = new TPointF(Admins.Left + headX, Admins.Bottom);
			points[4] = new TPointF(Admins.Left, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headLength = Admins.Width - headX;
			TUIRectangle textRect = new TUIRectangle(Admins.Left, Admins.Top, Admins.Width - headLength / 2, Admins.Height);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Chevron: the pentagon arrow plus a sixth point that notches the left side inward by the
		/// head length.
		/// </summary>
		internal TUIRectangle BinaryToHex()
		{
			long defaultAdjust = 16200;
			double headX = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * Admins.Width / 21600.0;
			TPointF[] points = new TPointF[6];
			points[0] = new TPointF(Admins.Left, Admins.Top);
			points[1] = new TPointF(Admins.Left + headX, Admins.Top);
			points[2] = new TPointF(Admins.Right, Admins.Top + Admins.Height / 2);
			points[3] = new TPointF(Admins.Left + headX, Admins.Bottom);
			points[4] = new TPointF(Admins.Left, Admins.Bottom);
			points[5] = new TPointF(Admins.Right - headX, Admins.Top + Admins.Height / 2);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			double headLength = Admins.Width - headX;
			TUIRectangle textRect = new TUIRectangle(Admins.Left, Admins.Top, Admins.Width - headLength / 2, Admins.Height);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Star with pointCount*4 tips: outer points on the bounding ellipse alternate with inner
		/// points on an ellipse scaled by 0.5 - adjustValue/21600, each halfway in angle between
		/// two tips. Example: pointCount 1 gives 8 vertices, with tips at 0, 90, 180 and 270
		/// degrees and inner points at 45, 135, 225 and 315.
		/// </summary>
		internal TUIRectangle JoinStrings(int pointCount, int defaultAdjust)
		{
			double adjust = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) / 21600.0;
			double centerX = Admins.Left + Admins.Width / 2;
			double centerY = Admins.Top + Admins.Height / 2;
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			double innerRx = (0.5 - adjust) * Admins.Width;
			double innerRy = (0.5 - adjust) * Admins.Height;

			TPointF[] points = new TPointF[pointCount * 8];
			for (int i = 0; i < pointCount * 4; i++)
			{
				double angle = Math.PI / 2 / pointCount * i;
				points[i * 2] = new TPointF(centerX + rx * Math.Cos(angle), centerY + ry * Math.Sin(angle));
				angle += Math.PI / 4 / pointCount;
				points[i * 2 + 1] = new TPointF(centerX + innerRx * Math.Cos(angle), centerY + innerRy * Math.Sin(angle));
			}

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			// Example: adjust 0 gives an inset of 1/6, and adjust 0.25 gives 1/6 + 1/6 = 1/3 on
			// every side.
			double inset = 1.0 / 6 + 2 * adjust / 3;
			return new TUIRectangle(Admins.X + Admins.Width * inset, Admins.Y + Admins.Height * inset, Admins.Width * (1 - 2 * inset), Admins.Height * (1 - 2 * inset));
		}

		/// <summary>
		/// Five-pointed star from ten fixed points, tips and inner corners alternating, starting at
		/// the top centre.
		/// </summary>
		internal TUIRectangle RunAnimation()
		{
			TPointF[] points = new TPointF[10];
			double width = Admins.Width;
			double height = Admins.Height;
			double centerX = Admins.Left + width / 2;
			points[0] = new TPointF(centerX, Admins.Top);
			points[1] = new TPointF(Admins.Right - width * 5 / 13, Admins.Top + height * 3 / 8);
			points[2] = new TPointF(Admins.Right, Admins.Top + height * 3 / 8);
			points[3] = new TPointF(Admins.Left + width * 9 / 13, Admins.Top + height * 5 / 8);
			points[4] = new TPointF(Admins.Left + width * 25 / 31, Admins.Bottom);
			points[5] = new TPointF(centerX, Admins.Top + height * 14 / 17);
			points[6] = new TPointF(Admins.Left + width * 6 / 31, Admins.Bottom);
			points[7] = new TPointF(Admins.Left + width * 4 / 13, Admins.Top + height * 5 / 8);
			points[8] = new TPointF(Admins.Left, Admins.Top + height * 3 / 8);
			points[9] = new TPointF(Admins.Left + width * 5 / 13, Admins.Top + height * 3 / 8);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			// The text area starts 4/13 of the width across and 3/8 of the height down, and is 0.4
			// of the height tall.
			double insetX = 0.3076923076923077;
			double insetY = 0.375;
			return new TUIRectangle(Admins.X + Admins.Width * insetX, Admins.Y + Admins.Height * insetY, Admins.Width * (1 - 2 * insetX), Admins.Height * 0.4);
		}

		/// <summary>
		/// Closed 24-point jagged outline on a 44 by 38 grid scaled to the bounds; the text area is
		/// the box spanned by four of its inner points.
		/// </summary>
		internal TUIRectangle GetDiskIo()
		{
			TPointF[] points = new TPointF[24];
			double dx = Admins.Width / 44;
			double dy = Admins.Height / 38;
			double left = Admins.Left;
			double top = Admins.Top;
			points[0] = new TPointF(left + 0.9 * dx, top + 4 * dy);
			points[1] = new TPointF(left + 15 * dx, top + 11 * dy);
			points[2] = new TPointF(left + 17 * dx, top + 4 * dy);
			points[3] = new TPointF(left + 22 * dx, top + 10 * dy);
			points[4] = new TPointF(left + 29.5 * dx, top + 0 * dy);
			points[5] = new TPointF(left + 28.9 * dx, top + 9.4 * dy);
			points[6] = new TPointF(left + 37.5 * dx, top + 7.8 * dy);
			points[7] = new TPointF(left + 34 * dx, top + 12.9 * dy);
			points[8] = new TPointF(left + 43 * dx, top + 14.2 * dy);
			points[9] = new TPointF(left + 36 * dx, top + 18.5 * dy);
			points[10] = new TPointF(left + 44 * dx, top + 23.2 * dy);
			points[11] = new TPointF(left + 34.4 * dx, top + 22.6 * dy);
			points[12] = new TPointF(left + 37 * dx, top + 31.8 * dy);
			points[13] = new TPointF(left + 28.5 * dx, top + 25.4 * dy);
			points[14] = new TPointF(left + 27 * dx, top + 34.5 * dy);
			points[15] = new TPointF(left + 21.4 * dx, top + 26.2 * dy);
			points[16] = new TPointF(left + 17.2 * dx, top + 38 * dy);
			points[17] = new TPointF(left + 15.8 * dx, top + 27.5 * dy);
			points[18] = new TPointF(left + 9.6 * dx, top + 31 * dy);
			points[19] = new TPointF(left + 11.5 * dx, top + 24.5 * dy);
			points[20] = new TPointF(left + 0.2 * dx, top + 25.5 * dy);
			points[21] = new TPointF(left + 7.5 * dx, top + 20.5 * dy);
			points[22] = new TPointF(left + 0 * dx, top + 15 * dy);
			points[23] = new TPointF(left + 9.4 * dx, top + 13.4 * dy);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}
			return TUIRectangle.FromLTRB(Math.Min(points[23].X, points[7].X), Math.Min(points[1].Y, points[19].Y),
			    Math.Max(points[23].X, points[7].X), Math.Max(points[1].Y, points[19].Y));
		}

		/// <summary>
		/// Closed 28-point jagged outline on the same 44 by 38 grid; the text area again comes from
		/// four inner points.
		/// </summary>
		internal TUIRectangle RenderOneToOne()
		{
			TPointF[] points = new TPointF[28];
			double dx = Admins.Width / 44;
			double dy = Admins.Height / 38;
			double left = Admins.Left;
			double top = Admins.Top;
			points[0] = new TPointF(left, top + 22.5 * dy);
			points[1] = new TPointF(left + 8 * dx, top + 20.2 * dy);
			points[2] = new TPointF(left + 2.4 * dx, top + 14.4 * dy);
			points[3] = new TPointF(left + 11 * dx, top + 13.8 * dy);
			points[4] = new TPointF(left + 9.1 * dx, top + 6.2 * dy);
			points[5] = new TPointF(left + 17.3 * dx, top + 11.2 * dy);
			points[6] = new TPointF(left + 19.8 * dx, top + 3.2 * dy);
			points[7] = new TPointF(left + 23.4 * dx, top + 7.5 * dy);
			points[8] = new TPointF(left + 30 * dx, top + 0 * dy);
			points[9] = new TPointF(left + 29.7 * dx, top + 10 * dy);
			points[10] = new TPointF(left + 36.6 * dx, top + 5.5 * dy);
			points[11] = new TPointF(left + 33.5 * dx, top + 11.4 * dy);
			points[12] = new TPointF(left + 44 * dx, top + 11.6 * dy);
			points[13] = new TPointF(left + 34.5 * dx, top + 16.4 * dy);
			points[14] = new TPointF(left + 37.2 * dx, top + 19.8 * dy);
			points[15] = new TPointF(left + 33.5 * dx, top + 21.5 * dy);
			points[16] = new TPointF(left + 38.5 * dx, top + 27.5 * dy);
			points[17] = new TPointF(left + 29.9 * dx, top + 25 * dy);
			points[18] = new TPointF(left + 30.5 * dx, top + 30.5 * dy);
			points[19] = new TPointF(left + 24.9 * dx, top + 28 * dy);
			points[20] = new TPointF(left + 23.6 * dx, top + 33 * dy);
			points[21] = new TPointF(left + 20 * dx, top + 30.5 * dy);
			points[22] = new TPointF(left + 17.6 * dx, top + 34.6 * dy);
			points[23] = new TPointF(left + 15.2 * dx, top + 31.8 * dy);
			points[24] = new TPointF(left + 10 * dx, top + 38 * dy);
			points[25] = new TPointF(left + 9.8 * dx, top + 32 * dy);
			points[26] = new TPointF(left + 1.5 * dx, top + 31.2 * dy);
			points[27] = new TPointF(left + 6.6 * dx, top + 27 * dy);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}
			return TUIRectangle.FromLTRB(Math.Min(points[3].X, points[17].X), Math.Min(points[5].Y, points[19].Y),
			    Math.Max(points[3].X, points[17].X), Math.Max(points[5].Y, points[19].Y));
		}

		/// <summary>
		/// Rectangle with elliptic left and right ends whose horizontal radius is one eighth of the
		/// width; since ry is half the height, the vertical sides have zero length and each end is
		/// a full half-ellipse.
		/// </summary>
		internal TUIRectangle HiWord()
		{
			double rx = Admins.Width / 8;
			double ry = Admins.Height / 2;
			TPointF[] points = new TPointF[25];
			points[0] = new TPointF(Admins.X + rx, Admins.Y);
			AddEllipticSide(points, 1, rx, ry, 1, Admins.Width - 2 * rx, 0);
			AddEllipticSide(points, 7, rx, ry, 2, 0, Admins.Height - 2 * ry);
			AddEllipticSide(points, 13, rx, ry, 3, -(Admins.Width - 2 * rx), 0);
			AddEllipticSide(points, 19, rx, ry, 0, 0, -(Admins.Height - 2 * ry));

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Quadrilateral whose top-left corner drops to one fifth of the height; the text area lies
		/// below that point.
		/// </summary>
		internal TUIRectangle WriteAsJson()
		{
			TPointF[] points = new TPointF[4];
			points[0] = new TPointF(Admins.X, Admins.Y + Admins.Height / 5);
			points[1] = new TPointF(Admins.Right, Admins.Y);
			points[2] = new TPointF(Admins.Right, Admins.Bottom);
			points[3] = new TPointF(Admins.Left, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X, Admins.Y + Admins.Height / 5, Admins.Width, Admins.Height * 4 / 5);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Pentagon: a rectangle with its top-left corner cut diagonally from one fifth down to one
		/// fifth across.
		/// </summary>
		internal TUIRectangle VerifyAssigned()
		{
			TPointF[] points = new TPointF[5];
			points[0] = new TPointF(Admins.X, Admins.Y + Admins.Height / 5);
			points[1] = new TPointF(Admins.Left + Admins.Width / 5, Admins.Y);
			points[2] = new TPointF(Admins.Right, Admins.Top);
			points[3] = new TPointF(Admins.Right, Admins.Bottom);
			points[4] = new TPointF(Admins.Left, Admins.Bottom);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X, Admins.Y + Admins.Height / 5, Admins.Width, Admins.Height * 4 / 5);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Ellipse crossed by two diagonals that meet the ellipse at its 45-degree points.
		/// </summary>
		internal TUIRectangle SaveResult()
		{
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			TPointF[] points = GetEllipsePoints(Admins.X, Admins.Y, rx, ry);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
				if (ReadOffQueue(brush != null) && pen != null)
				{
					// dx and dy are how far the 45-degree points lie inside the bounding box; for
					// example, rx = 50 gives 50 - 35.36 = 14.64.
					double dx = rx * Math.Cos(Math.PI / 4);
					dx = rx - dx;
					double dy = ry * Math.Sin(Math.PI / 4);
					dy = ry - dy;
					LockSlim.FixupElement(pen, Admins.Left + dx, Admins.Top + dy, Admins.Right - dx, Admins.Bottom - dy);
					LockSlim.FixupElement(pen, Admins.Right - dx, Admins.Top + dy, Admins.Left + dx, Admins.Bottom - dy);
				}
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Ellipse crossed by a vertical and a horizontal line through its centre.
		/// </summary>
		internal TUIRectangle CheckChecksum()
		{
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			TPointF[] points = GetEllipsePoints(Admins.X, Admins.Y, rx, ry);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
				if (ReadOffQueue(brush != null) && pen != null)
				{
					LockSlim.FixupElement(pen, Admins.Left + rx, Admins.Top, Admins.Left + rx, Admins.Bottom);
					LockSlim.FixupElement(pen, Admins.Left, Admins.Top + ry, Admins.Right, Admins.Top + ry);
				}
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 2 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Two triangles meeting at the centre: the point order top-left, bottom-right,
		/// bottom-left, top-right makes the edges cross.
		/// </summary>
		internal TUIRectangle Negate()
		{
			TPointF[] points = new TPointF[4];
			points[0] = new TPointF(Admins.Left, Admins.Top);
			points[1] = new TPointF(Admins.Right, Admins.Bottom);
			points[2] = new TPointF(Admins.Left, Admins.Bottom);
			points[3] = new TPointF(Admins.Right, Admins.Top);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + Admins.Width / 4, Admins.Top + Admins.Height / 4, Admins.Width / 2, Admins.Height / 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Diamond with a horizontal line through its middle.
		/// </summary>
		internal TUIRectangle GetTimestamp()
		{
			TPointF[] points = new TPointF[4];
			double halfWidth = Admins.Width / 2;
			double halfHeight = Admins.Height / 2;
			points[0] = new TPointF(Admins.Left + halfWidth, Admins.Top);
			points[1] = new TPointF(Admins.Right, Admins.Top + halfHeight);
			points[2] = new TPointF(Admins.Left + halfWidth, Admins.Bottom);
			points[3] = new TPointF(Admins.Left, Admins.Top + halfHeight);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
				if (ReadOffQueue(brush != null) && pen != null)
				{
					LockSlim.FixupElement(pen, Admins.Left, Admins.Top + halfHeight, Admins.Right, Admins.Top + halfHeight);
				}
			}

			TUIRectangle textRect = new TUIRectangle(Admins.Left + Admins.Width / 4, Admins.Top + Admins.Height / 4, Admins.Width / 2, Admins.Height / 2);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Triangle with its apex at the bottom centre and its base along the top, made by flipping
		/// LineUp3 vertically with the apex offset by half the width; the text goes in the upper
		/// third.
		/// </summary>
		internal TUIRectangle AllChars1()
		{
			double offset = Admins.Width * 0.5;
			LineUp3(offset, true);
			TUIRectangle textRect = new TUIRectangle(Admins.Left + Admins.Width / 3.65, Admins.Top, Admins.Width * 0.452054794520548, Admins.Height / 3);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Shape with both ends curving to the left: a capsule outline with elliptic ends whose
		/// horizontal radius is one sixth of the width, whose right-end points are reflected about
		/// the right edge.
		/// </summary>
		internal TUIRectangle AtomHat2()
		{
			double rx = Admins.Width / 6;
			double ry = Admins.Height / 2;
			TPointF[] points = new TPointF[25];
			points[0] = new TPointF(Admins.X + rx, Admins.Y);
			AddEllipticSide(points, 1, rx, ry, 1, Admins.Width - rx, 0);
			AddEllipticSide(points, 7, rx, ry, 2, 0, Admins.Height - 2 * ry);
			AddEllipticSide(points, 13, rx, ry, 3, -(Admins.Width - rx), 0);
			AddEllipticSide(points, 19, rx, ry, 0, 0, -(Admins.Height - 2 * ry));

			// points[3] is the top-right corner; reflecting points 4 to 13 about its x folds the
			// right end back inside the bounds.
			double mirrorX = points[3].X;
			for (int i = 4; i < 14; i++)
			{
				points[i].X = 2 * mirrorX - points[i].X;
			}

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}
			return new TUIRectangle(Admins.X + rx / 3, Admins.Y + ry / 3, Admins.Width - 4 * rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// A straight-sided left part joined to a half-ellipse on the right. The path runs from the
		/// top-left corner along the top to the centre, round the right half-ellipse to the bottom,
		/// then straight back through the bottom-left corner, with the straight parts written as
		/// repeated-point triples.
		/// </summary>
		internal TUIRectangle ReadCss()
		{
			double rx = Admins.Width / 2;
			double ry = Admins.Height / 2;
			TPointF[] points = new TPointF[19];
			points[0] = new TPointF(Admins.X, Admins.Y);
			AddEllipticSide(points, 1, rx, ry, 1, Admins.Width - rx, 0);
			AddEllipticSide(points, 7, rx, ry, 2, 0, Admins.Height - 2 * ry);
			points[13] = points[12];
			points[14] = new TPointF(Admins.Left, Admins.Bottom);
			points[15] = points[14];
			points[16] = points[15];
			points[17] = points[0];
			points[18] = points[0];

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}
			return new TUIRectangle(Admins.X, Admins.Y + ry / 3, Admins.Width - rx / 3, Admins.Height - 2 * ry / 3);
		}

		/// <summary>
		/// Like ReadCss, but the top starts one sixth in and the left side has a point at
		/// mid-height.
		/// </summary>
		internal TUIRectangle TestMaxKey()
		{
			double rx = Admins.Width / 6;
			double ry = Admins.Height / 2;
			double startX = Admins.Width / 6;
			TPointF[] points = new TPointF[22];
			points[0] = new TPointF(Admins.X + startX, Admins.Y);
			AddEllipticSide(points, 1, rx, ry, 1, Admins.Width - rx - startX, 0);
			AddEllipticSide(points, 7, rx, ry, 2, 0, Admins.Height - 2 * ry);
			points[13] = points[12];
			points[14] = new TPointF(Admins.Left + startX, Admins.Bottom);
			points[15] = points[14];
			points[16] = points[15];
			points[17] = new TPointF(Admins.Left, Admins.Top + Admins.Height / 2);
			points[18] = points[17];
			points[19] = points[17];
			points[20] = points[0];
			points[21] = points[0];

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.ModifyBy(pen, brush, points, DateOnlyString);
			}
			return new TUIRectangle(Admins.X + startX, Admins.Y, Admins.Width - rx - startX, Admins.Height);
		}

		/// <summary>
		/// Pentagon pointing down: the bottom centre point lies one fifth of the height below the
		/// side corners.
		/// </summary>
		internal TUIRectangle GetPercentile()
		{
			TPointF[] points = new TPointF[5];
			points[0] = new TPointF(Admins.X, Admins.Y);
			points[1] = new TPointF(Admins.Right, Admins.Y);
			points[2] = new TPointF(Admins.Right, Admins.Bottom - Admins.Height / 5);
			points[3] = new TPointF(Admins.Left + Admins.Width / 2, Admins.Bottom);
			points[4] = new TPointF(Admins.Left, Admins.Bottom - Admins.Height / 5);
			SocketProxy.BookmarkAdded(ref points, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				LockSlim.TestUpdateAll(pen, brush, points, DateOnlyString);
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X, Admins.Y, Admins.Width, Admins.Height * 4 / 5);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		internal TUIRectangle ReadTypeName()
		{
			bool filled = false;
			using (TUIBrush brush = GetReader())
			{
				// The fill is drawn on its own, and the pen lines are added only when there is no
				// clipping and ReadOffQueue agrees, given whether a fill was drawn.
				if (brush != null)
				{
					LockSlim.GetContext(brush, Admins, DateOnlyString);
					filled = true;
				}
			}

			using (TUIPen pen = EnumDiffNumber())
			{
				if (pen != null && DateOnlyString == TClippingStyle.None && ReadOffQueue(filled))
				{
					LockSlim.NextQueueHash(pen, Admins.X, Admins.Y, Admins.Width, Admins.Height);
					LockSlim.FixupElement(pen, Admins.X + Admins.Width * 5 / 41, Admins.Top, Admins.Left + Admins.Width * 5 / 41, Admins.Bottom);
					LockSlim.FixupElement(pen, Admins.Right - Admins.Width * 5 / 41, Admins.Top, Admins.Right - Admins.Width * 5 / 41, Admins.Bottom);
				}
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X + Admins.Width * 5 / 41, Admins.Y, Admins.Width * 0.7560975609756098, Admins.Height);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Rectangle with a vertical line one fifth from the left and a horizontal line one fifth
		/// from the top; the text goes in the remaining lower-right part.
		/// </summary>
		internal TUIRectangle IsInteger()
		{
			bool filled = false;
			using (TUIBrush brush = GetReader())
			{
				if (brush != null)
				{
					LockSlim.GetContext(brush, Admins, DateOnlyString);
					filled = true;
				}
			}

			using (TUIPen pen = EnumDiffNumber())
			{
				if (pen != null && DateOnlyString == TClippingStyle.None && ReadOffQueue(filled))
				{
					LockSlim.NextQueueHash(pen, Admins.X, Admins.Y, Admins.Width, Admins.Height);
					LockSlim.FixupElement(pen, Admins.X + Admins.Width / 5, Admins.Top, Admins.Left + Admins.Width / 5, Admins.Bottom);
					LockSlim.FixupElement(pen, Admins.Left, Admins.Top + Admins.Height / 5, Admins.Right, Admins.Top + Admins.Height / 5);
				}
			}

			TUIRectangle textRect = new TUIRectangle(Admins.X + Admins.Width / 5, Admins.Y + Admins.Height / 5, Admins.Width * 4 / 5, Admins.Height * 4 / 5);
			SocketProxy.ProcessError(ref textRect, Admins, BodyBlock);
			return textRect;
		}

		/// <summary>
		/// Splits the vertex list into drawable segments according to the pSegmentInfo bytes.
		/// Returns null when that option is absent.
		/// </summary>
		private static BraceForcement[] GetPathSegments(TPointF[] vertices, TShapeProperties shape)
		{
			byte[] segmentInfo = shape.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (segmentInfo == null) return null;

			// The first six bytes form a header and are skipped; each entry after it is two bytes.
			int position = 6;
			int vertexIndex = 0;
			List<BraceForcement> result = new List<BraceForcement>();
			// After ReadPathSegment returns, the extra step of 2 moves past the entry that ended
			// the segment or failed, which ReadPathSegment leaves unconsumed.
			for (; position < segmentInfo.Length; position += 2)
			{
				BraceForcement segment = ReadPathSegment(vertices, segmentInfo, ref position, ref vertexIndex);
				// Segments with fewer than two points are dropped, including the empty ones
				// returned on failure.
				if (segment.NonceStore != null && segment.NonceStore.Length > 1) result.Add(segment);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Reads entries from position until an end command, collecting points and flags into one
		/// segment; when a command cannot be satisfied it returns an empty segment with no points.
		/// </summary>
		private static BraceForcement ReadPathSegment(TPointF[] vertices, byte[] segmentInfo, ref int position, ref int vertexIndex)
		{
			BraceForcement segment = new BraceForcement(false, true, true);
			List<TPointF> points = new List<TPointF>();
			bool finished = false;
			int firstVertex = vertexIndex;
			while (position + 1 < segmentInfo.Length && !finished)
			{
				byte low = segmentInfo[position];
				byte high = segmentInfo[position + 1];
				// Entries are little-endian: the top three bits of the second byte are the command
				// and the other 13 bits the repeat count. Example: the bytes 0x05, 0x21 give
				// command 1 and count 0x105 = 261.
				GoodSource command = (GoodSource)(high >> 5);
				int count = (high & 31) << 8 | low;

				// For ManyToOne, the low five bits of the high byte select an escape instead, and
				// the low byte is its count.
				if (command == GoodSource.ManyToOne)
				{
					ProcessEscape(vertices, points, low, high, ref vertexIndex, firstVertex, ref segment);
				}
				else if (!ProcessSegmentCommand(vertices, ref vertexIndex, points, command, count, ref segment, out finished))
				{
					return new BraceForcement(false, false, false);
				}

				// position stays on the ending entry so the caller's loop steps over it.
				if (!finished) position += 2;
			}

			segment.NonceStore = points.ToArray();
			return segment;
		}

		/// <summary>
		/// Applies one command count times, with a count of 0 treated as 1, moving vertexIndex
		/// through the vertex list; returns false when a needed vertex or prior point is absent or
		/// the command is unknown.
		/// </summary>
		private static bool ProcessSegmentCommand(TPointF[] vertices, ref int vertexIndex, List<TPointF> points, GoodSource command, int count, ref BraceForcement segment, out bool finished)
		{
			finished = false;
			if (count == 0) count = 1;

			for (int i = 0; i < count; i++)
			{
				switch (command)
				{
					case GoodSource.ManyToOne:
						break;

					case GoodSource.BlendComboBox:
						// BlendComboBox adds a straight triple from the last point to the next
						// vertex, so a point must already exist and the vertex cannot be the first
						// one.
						if (vertexIndex < 1 || vertexIndex >= vertices.Length) return false;
						if (points.Count < 1) return false;
						points.Add(points[points.Count - 1]);
						points.Add(vertices[vertexIndex]);
						points.Add(vertices[vertexIndex]);
						vertexIndex++;
						break;

					// SearchService consumes three vertices as one curve triple.
					case GoodSource.SearchService:
						if (vertexIndex < 1 || vertexIndex + 2 >= vertices.Length) return false;
						points.Add(vertices[vertexIndex]);
						points.Add(vertices[vertexIndex + 1]);
						points.Add(vertices[vertexIndex + 2]);
						vertexIndex += 3;
						break;

					// TypeName adds one vertex as it is.
					case GoodSource.TypeName:
						if (vertexIndex >= vertices.Length) return false;
						points.Add(vertices[vertexIndex]);
						vertexIndex++;
						break;

					// LetKeywordRole sets PostValue on the segment, which later suppresses
					// arrowheads for it.
					case GoodSource.LetKeywordRole:
						segment.PostValue = true;
						break;

					// ConstantValue ends the segment; further repetitions only set finished again.
					case GoodSource.ConstantValue:
						finished = true;
						break;

					default:
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Handles one escape entry. The four arc escapes turn each group of four vertices into an
		/// elliptical arc, with the clockwise flag off for SatFactor and XOrigin and on for
		/// SubLoaders and DelegateTypes. ChunkIsDirty copies vertices straight in, Brtrue and
		/// ThisBinding turn off fill or stroke for the segment, and the other escapes skip count
		/// vertices.
		/// </summary>
		private static bool ProcessEscape(TPointF[] vertices, List<TPointF> points, byte low, byte high, ref int vertexIndex, int firstVertex, ref BraceForcement segment)
		{
			GradientType escape = (GradientType)(high & 31);
			int count = low;
			switch (escape)
			{
				case GradientType.SlaveOK:
					vertexIndex += count;
					break;

				case GradientType.PermToken:
					vertexIndex += count;
					break;

				case GradientType.ActualName:
					vertexIndex += count;
					break;

				case GradientType.SatFactor:
					// count is a number of vertices, so count / 4 arcs are read; for example, 8
					// gives two arcs, and any remainder is ignored.
					for (int i = 0; i < count / 4; i++)
					{
						if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
						AddArc(vertices, points, vertexIndex, false);
						vertexIndex += 4;
					}
					break;

				case GradientType.XOrigin:
					for (int i = 0; i < count / 4; i++)
					{
						if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
						AddArc(vertices, points, vertexIndex, false);
						vertexIndex += 4;
					}
					break;

				case GradientType.SubLoaders:
					for (int i = 0; i < count / 4; i++)
					{
						if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
						AddArc(vertices, points, vertexIndex, true);
						vertexIndex += 4;
					}
					break;

				case GradientType.DelegateTypes:
					for (int i = 0; i < count / 4; i++)
					{
						if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
						AddArc(vertices, points, vertexIndex, true);
						vertexIndex += 4;
					}
					break;

				case GradientType.OPUriSsl:
					vertexIndex += count;
					break;

				case GradientType.Doctype:
					vertexIndex += count;
					break;

				case GradientType.ChunkIsDirty:
					// Vertices past the end are not read, yet vertexIndex still advances by the
					// full count.
					for (int i = 0; i < count && vertexIndex + i < vertices.Length; i++)
					{
						points.Add(vertices[vertexIndex + i]);
					}
					vertexIndex += count;
					break;

				case GradientType.Brtrue:
					segment.Predicate = false;
					break;

				case GradientType.ThisBinding:
					segment.Oldest = false;
					break;

				default:
					vertexIndex += count;
					break;
			}
			return true;
		}

		/// <summary>
		/// Builds an elliptical arc from four vertices: the first two are opposite corners of the
		/// ellipse's bounding box, and the directions from the centre to the third and fourth give
		/// the start and end angles.
		/// </summary>
		private static void AddArc(TPointF[] vertices, List<TPointF> points, int index, bool clockwise)
		{
			double centerX = (vertices[index].X + vertices[index + 1].X) / 2;
			double centerY = (vertices[index].Y + vertices[index + 1].Y) / 2;
			double rx = Math.Abs(vertices[index].X - centerX);
			double ry = Math.Abs(vertices[index].Y - centerY);
			double startAngle = Math.Atan2(vertices[index + 2].Y - centerY, vertices[index + 2].X - centerX);
			double endAngle = Math.Atan2(vertices[index + 3].Y - centerY, vertices[index + 3].X - centerX);
			// With the flag off, the angles are swapped and the generated points reversed
			// afterward, so the arc still runs from the third vertex's angle toward the fourth's.
			double fromAngle = clockwise ? startAngle : endAngle;
			double toAngle = clockwise ? endAngle : startAngle;

			TPointF[] arc = NullableGuid.ConvertCall(centerX, centerY, rx, ry, 0, fromAngle, toAngle);
			if (!clockwise) Array.Reverse(arc);

			// When points exist, two copies of the current end plus the arc's first point form a
			// straight triple joining the path to the arc; an empty list gets the arc start as its
			// start point and a zero-length triple instead.
			if (points.Count > 0)
			{
				points.Add(points[points.Count - 1]);
				points.Add(points[points.Count - 1]);
			}
			else
			{
				points.Add(arc[0]);
				points.Add(arc[0]);
				points.Add(arc[0]);
			}
			points.AddRange(arc);
		}

		/// <summary>
		/// Draws a shape whose geometry is stored in binary options. Vertices come from pVertices
		/// in a coordinate space bounded by geoLeft..geoRight and geoTop..geoBottom (default 0 to
		/// 21600), may be computed through the pGuides formulas, and are drawn in the style chosen
		/// by shapePath. Always returns the whole bounds.
		/// </summary>
		internal TUIRectangle AddKeyToIndex()
		{
			double geoLeft = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double geoRight = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double geoTop = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double geoBottom = BodyBlock.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
			double geoWidth = geoRight - geoLeft;
			double geoHeight = geoBottom - geoTop;

			byte[] vertexData = BodyBlock.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			// Absent data, a zero-sized coordinate space or a buffer no longer than its six-byte
			// header leaves the shape undrawn.
			if (vertexData == null || geoWidth == 0 || geoHeight == 0 || vertexData.Length <= 6) return Admins;

			// The header holds a signed 16-bit vertex count at offset 0 and a size code at offset
			// 4; the code treats 0xFFF0 as 4 bytes per vertex, read unsigned.
			int vertexSize = BitConverter.ToUInt16(vertexData, 4);
			byte[] guides = BodyBlock.ShapeOptions.AsByteArray(TShapeOption.pGuides);
			int vertexCount = BitConverter.ToInt16(vertexData, 0);
			if (vertexCount < 0) vertexCount = 0;
			int vertexBytes = vertexSize == 0xFFF0 ? 4 : vertexSize;
			if (vertexBytes == 2 || vertexBytes == 4 || vertexBytes == 8)
			{
				// The count is clamped to what the buffer holds; for example, 26 bytes of 4-byte
				// vertices allow (26 - 6) / 4 = 5 vertices. Other size codes are not clamped, and
				// GetVertex returns (0, 0) for them.
				vertexCount = Math.Min(vertexCount, (vertexData.Length - 6) / vertexBytes);
			}
			TPointF[] vertices = new TPointF[vertexCount];
			for (int i = 0; i < vertices.Length; i++)
			{
				TPoint vertex = GetVertex(vertexData, i, vertexSize);
				// Each coordinate is resolved through EvaluateGuide and mapped linearly into the
				// bounds; with the default 0..21600 space, x = 10800 on a 200-wide shape lands at
				// Left + 100.
				vertices[i] = new TPointF(
					Admins.Left + Admins.Width * (EvaluateGuide(vertex.X, guides, 0, BodyBlock, Admins, geoWidth, geoHeight) - geoLeft) / geoWidth,
					Admins.Top + Admins.Height * (EvaluateGuide(vertex.Y, guides, 0, BodyBlock, Admins, geoWidth, geoHeight) - geoTop) / geoHeight);
			}
			SocketProxy.BookmarkAdded(ref vertices, Admins, BodyBlock);

			using (TUIBrush brush = GetReader())
			using (TUIPen pen = EnumDiffNumber())
			{
				// shapePath defaults to 4. DestWithList strokes a polyline and fills separately,
				// BadXri draws a polygon, Softness strokes a ModifyBy path and then fills it
				// separately, Prior draws a ModifyBy path in one call, and BinaryNull draws the
				// segments from pSegmentInfo.
				switch ((ViewModel2)BodyBlock.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
				{
					case ViewModel2.DestWithList:
						if (DateOnlyString == TClippingStyle.None) LockSlim.GetSlug(pen, vertices);
						if (brush != null) LockSlim.TestUpdateAll(null, brush, vertices, DateOnlyString);
						if (pen != null) GenerateSlug(LockSlim, pen, BodyBlock, vertices, DateOnlyString);
						break;

					case ViewModel2.BadXri:
						LockSlim.TestUpdateAll(pen, brush, vertices, DateOnlyString);
						break;

					case ViewModel2.Softness:
						LockSlim.ModifyBy(pen, null, vertices, DateOnlyString);
						if (brush != null) LockSlim.ModifyBy(null, brush, vertices, DateOnlyString);
						if (pen != null) GenerateSlug(LockSlim, pen, BodyBlock, vertices, DateOnlyString);
						break;

					case ViewModel2.Prior:
						LockSlim.ModifyBy(pen, brush, vertices, DateOnlyString);
						break;

					case ViewModel2.BinaryNull:
						{
							// A null segment table ends drawing here; otherwise each segment is
							// drawn with the pen and brush its flags allow, and stroked segments
							// without PostValue get arrowheads.
							BraceForcement[] segments = GetPathSegments(vertices, BodyBlock);
							if (segments == null) return Admins;
							for (int i = 0; i < segments.Length; i++)
							{
								BraceForcement segment = segments[i];
								TUIPen segmentPen = segment.Oldest ? pen : null;
								TUIBrush segmentBrush = segment.Predicate ? brush : null;
								if (segment.NonceStore == null) return Admins;
								LockSlim.ModifyBy(segmentPen, segmentBrush, segment.NonceStore, DateOnlyString);
								// The arrowheads are placed from the full vertex list rather than
								// from the segment's own points.
								if (segmentPen != null && !segment.PostValue) GenerateSlug(LockSlim, pen, BodyBlock, vertices, DateOnlyString);
							}
						}
						break;
				}
			}
			return Admins;
		}

		/// <summary>
		/// Resolves a coordinate: values from 0x80000000 to 0x8000007F refer to one of 128 guide
		/// formulas in the pGuides bytes, and any other value is the coordinate itself. Each guide
		/// is an 8-byte record after a 6-byte header, and an absent table or record gives 0.
		/// </summary>
		private static double EvaluateGuide(int value, byte[] guides, int depth, TShapeProperties shape, TUIRectangle coords, double geoWidth, double geoHeight)
		{
			// Guides can reference other guides; the depth limit ends reference cycles by
			// returning 0 beyond 128 levels.
			if (depth > 128) return 0;

			uint guideId = (uint)value;
			if (guideId < 0x80000000u || guideId > 0x8000007Fu) return value;
			guideId -= 0x80000000u;
			if (guides == null) return 0;

			// Example: the value 0x80000002 selects guide 2, whose record starts at byte 6 + 2 * 8
			// = 22.
			int offset = 6 + (int)guideId * 8;
			if (offset + 8 > guides.Length) return 0;
			int flags = BitConverter.ToUInt16(guides, offset);
			// The low 13 bits of the flags select the formula; bits 13, 14 and 15 mark the first,
			// second and third parameters as special codes for GetGuideParam rather than literal
			// numbers.
			NoBaseMembers operation = (NoBaseMembers)(flags & 0x1FFF);
			bool param1Special = ((flags >> 13) & 1) != 0;
			bool param2Special = ((flags >> 14) & 1) != 0;
			bool param3Special = ((flags >> 15) & 1) != 0;

			double p1 = GetGuideParam(BitConverter.ToUInt16(guides, offset + 2), param1Special, guides, depth, shape, coords, geoWidth, geoHeight);
			double p2 = GetGuideParam(BitConverter.ToUInt16(guides, offset + 4), param2Special, guides, depth, shape, coords, geoWidth, geoHeight);
			double p3 = GetGuideParam(BitConverter.ToUInt16(guides, offset + 6), param3Special, guides, depth, shape, coords, geoWidth, geoHeight);

			switch (operation)
			{
				case NoBaseMembers.FirstStatement:
					return p1 + p2 - p3;
				case NoBaseMembers.Listener:
					// A zero divisor yields 0 instead of infinity.
					if (p3 == 0) return 0;
					return p1 * p2 / p3;
				case NoBaseMembers.Accessor:
					return (p1 + p2) / 2;
				case NoBaseMembers.ElseExpr:
					return Math.Abs(p1);
				case NoBaseMembers.Destination:
					return Math.Min(p1, p2);
				case NoBaseMembers.EsLeft:
					return Math.Max(p1, p2);
				case NoBaseMembers.TrueExpr:
					if (p1 > 0) return p2;
					return p3;
				case NoBaseMembers.PRIME5:
					return Math.Sqrt(Math.Pow(p1, 2) + Math.Pow(p2, 2) + Math.Pow(p3, 2));
				case NoBaseMembers.Soap12:
					return Math.Atan2(ToRadians(p2), ToRadians(p1));
				case NoBaseMembers.SystemCore:
					return p1 * Math.Sin(ToRadians(p2));
				case NoBaseMembers.DiagObject:
					return p1 * Math.Cos(ToRadians(p2));
				case NoBaseMembers.LockWaitMsecs:
					return p1 * Math.Cos(Math.Atan2(ToRadians(p3), ToRadians(p2)));
				case NoBaseMembers.FInlSpec:
					return p1 * Math.Sin(Math.Atan2(ToRadians(p3), ToRadians(p2)));
				case NoBaseMembers.BoolObjN:
					return Math.Sqrt(p1);
				case NoBaseMembers.ParamCount:
					// Example: p1 = 5, p2 = 2 and p3 = 1 give 5 + 131072 - 65536 = 65541.
					return p1 + p2 * 65536 - p3 * 65536;
				case NoBaseMembers.Truncate:
					return p3 * Math.Sqrt(1 - Math.Pow(p1 / p2, 2));
				case NoBaseMembers.Radial:
					return p1 * Math.Tan(ToRadians(p2));
				default:
					return 0;
			}
		}

		/// <summary>
		/// Passes the integer part through TShapeOptionList.Directive before scaling degrees to
		/// radians.
		/// </summary>
		private static double ToRadians(double angle)
		{
			return TShapeOptionList.Directive((long)angle) * Math.PI / 180;
		}

		/// <summary>
		/// Turns a guide parameter into a number. Non-special values are literal. Special codes
		/// give half or full geo sizes (320 to 323), adjust values 1 to 8 (327 to 334), xLimo and
		/// yLimo (339, 340), a scaled width (1272) or another guide (1024 to 1151); unknown codes
		/// give 0.
		/// </summary>
		private static double GetGuideParam(ushort value, bool isSpecial, byte[] guides, int depth, TShapeProperties shape, TUIRectangle coords, double geoWidth, double geoHeight)
		{
			if (!isSpecial) return value;

			switch (value)
			{
				case 320: return geoWidth / 2;
				case 321: return geoHeight / 2;
				case 322: return geoWidth;
				case 323: return geoHeight;
				case 327: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
				case 328: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
				case 329: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
				case 330: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
				case 331: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
				case 332: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
				case 333: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
				case 334: return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
				case 339: return shape.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000L);
				case 340: return shape.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000L);
				case 508: return 0;
				case 1271: return 0;
				case 1272: return coords.Width / 1.3333333333333333;
				default:
					if (value >= 1024 && value <= 1151)
					{
						// Example: code 1030 becomes guide 6, evaluated one level deeper.
						uint guideId = (uint)(0x80000000L + (value - 1024));
						return EvaluateGuide((int)guideId, guides, depth + 1, shape, coords, geoWidth, geoHeight);
					}
					return 0;
			}
		}

		/// <summary>
		/// Reads vertex index from the data after the six-byte header: size 2 as two signed bytes,
		/// 4 as two signed 16-bit values, 0xFFF0 as two unsigned 16-bit values and 8 as two 32-bit
		/// values; other sizes give (0, 0).
		/// </summary>
		private static TPoint GetVertex(byte[] vertexData, int index, int vertexSize)
		{
			switch (vertexSize)
			{
				case 2:
					return new TPoint((sbyte)vertexData[6 + index * 2], (sbyte)vertexData[6 + index * 2 + 1]);
				case 0xFFF0:
					return new TPoint(BitConverter.ToUInt16(vertexData, 6 + index * 4), BitConverter.ToUInt16(vertexData, 6 + index * 4 + 2));
				case 4:
					return new TPoint(BitConverter.ToInt16(vertexData, 6 + index * 4), BitConverter.ToInt16(vertexData, 6 + index * 4 + 2));
				case 8:
					return new TPoint(BitConverter.ToInt32(vertexData, 6 + index * 8), BitConverter.ToInt32(vertexData, 6 + index * 8 + 4));
				default:
					return new TPoint(0, 0);
			}
		}

		/// <summary>
		/// Check box: a square box 9 scaled units wide, placed 3 units in, with a hatched fill for
		/// the indeterminate state and a three-point check mark when checked; the text starts after
		/// the box. Example: with LoginName 1 the box spans Left + 3 to Left + 12 and the text
		/// starts at Left + 13.
		/// </summary>
		public TUIRectangle ConvertToUInt(int objectIndex)
		{
			double halfBox = 4.5 * LoginName;
			double boxSize = 2 * halfBox;
			double checkInset = halfBox / 2.5;
			double checkDepth = halfBox / 2;
			// The box centre sits one unit above the vertical middle of the bounds.
			double centerY = (Admins.Top + Admins.Bottom) / 2 - 1;
			double boxLeft = Admins.Left + 3 * LoginName;

			TCheckboxState state = PerTrial.GetCheckboxState(objectIndex, BodyBlock.ObjectPath);
			using (TUIBrush brush = GetCheckboxBrush(state))
			{
				LockSlim.IoCConstruct(LockSlim.CurrentManager, brush, boxLeft, centerY - halfBox, boxSize, boxSize);
			}

			if (state == TCheckboxState.Checked)
			{
				using (TUIPen pen = TUIPen.Create(Colors.Black, 1.5))
				{
					// The check mark runs from the left inset at mid-height down to checkDepth
					// below the box centre, then up to the right inset.
					LockSlim.GetSlug(pen, new TPointF[] { new TPointF(boxLeft + checkInset, centerY), new TPointF(boxLeft + halfBox, centerY + checkDepth), new TPointF(boxLeft + boxSize - checkInset, centerY - checkDepth) });
				}
			}

			double textStart = 4 * LoginName + boxSize;
			return new TUIRectangle(Admins.Left + textStart, Admins.Top, Admins.Width - textStart, Admins.Height);
		}

		/// <summary>
		/// Indeterminate gets a 50% black-on-white hatch; every other state gets a white fill.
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
		/// Option button: a circle of radius 4.5 * LoginName drawn with the canvas's ScanInterval
		/// brush and, when selected, an inner dot of half that radius with the ToolbarOrder brush;
		/// the text starts after the circle.
		/// </summary>
		public TUIRectangle PostUser(int objectIndex)
		{
			double radius = 4.5 * LoginName;
			double centerY = (Admins.Top + Admins.Bottom) / 2 - 1;
			double centerX = Admins.Left + 3 * LoginName + radius;
			bool selected = PerTrial.GetRadioButtonState(objectIndex, BodyBlock.ObjectPath);

			TPointF[] circle = NullableGuid.ConvertCall(centerX, centerY, radius, radius, 0, 0, 2 * Math.PI);
			LockSlim.DeleteStream(LockSlim.CurrentManager, LockSlim.ScanInterval, circle);

			if (selected)
			{
				double dotRadius = radius / 2;
				TPointF[] dot = NullableGuid.ConvertCall(centerX, centerY, dotRadius, dotRadius, 0, 0, 2 * Math.PI);
				LockSlim.DeleteStream(LockSlim.CurrentManager, LockSlim.ToolbarOrder, dot);
			}

			double textStart = 4 * LoginName + 2 * radius;
			return new TUIRectangle(Admins.Left + textStart, Admins.Top, Admins.Width - textStart, Admins.Height);
		}

		/// <summary>
		/// Group box: a frame with the caption cut into its top edge. Without caption text it draws
		/// only a rectangle and returns the whole bounds.
		/// </summary>
		public TUIRectangle ShortenThis(int objectIndex)
		{
			if (BodyBlock.Text == null || BodyBlock.Text.Length == 0)
			{
				using (TUIPen pen = TakeStart(false))
				{
					LockSlim.NextQueueHash(pen, Admins.Left, Admins.Top, Admins.Width, Admins.Height);
				}
				return Admins;
			}

			string fontName = "Arial";
			double fontSize = 10;
			// The font of the first text run is used only if that run starts at character 0;
			// otherwise Arial 10 is used. Size20 is divided by 20, so 200 gives size 10.
			if (BodyBlock.Text.RTFRunCount > 0 && BodyBlock.Text.RTFRun(0).FirstChar == 0)
			{
				TFlxFont flxFont = PerTrial.GetFont(BodyBlock.Text.RTFRun(0).FontIndex);
				fontName = flxFont.Name;
				fontSize = flxFont.Size20 / 20.0;
			}

			using (TUIFont uiFont = TUIFont.Create(fontName, fontSize))
			{
				double textIndent = 5;
				TUISize textSize = LockSlim.GetSystemDir(BodyBlock.Text.ToString(), uiFont);
				// The caption box starts five scaled units in and is centred vertically on the top
				// edge.
				TUIRectangle textRect = new TUIRectangle(Admins.Left + textIndent * LoginName, Admins.Top - textSize.Height / 2 * LoginName, textSize.Width * LoginName, textSize.Height * LoginName);

				using (TUIPen pen = TakeStart(false))
				{
					LockSlim.FixupElement(pen, Admins.Left, Admins.Bottom, Admins.Right, Admins.Bottom);
					LockSlim.FixupElement(pen, Admins.Left, Admins.Bottom, Admins.Left, Admins.Top);
					LockSlim.FixupElement(pen, Admins.Right, Admins.Bottom, Admins.Right, Admins.Top);
					// The top edge is drawn in two pieces that skip the caption's width.
					LockSlim.FixupElement(pen, Admins.Left, Admins.Top, textRect.Left, Admins.Top);
					LockSlim.FixupElement(pen, textRect.Right, Admins.Top, Admins.Right, Admins.Top);
				}
				return textRect;
			}
		}

		/// <summary>
		/// Combo box: a silver frame, a drop-down button as wide as the height (or the width when
		/// that is smaller), and the text of the selected item from the linked input range. Returns
		/// the bounds when nothing is selected or the item is out of range.
		/// </summary>
		public TUIRectangle AddItem(int objectIndex, SystemUsers systemUsers, bool flag, EditingMode editingMode)
		{
			TUIRectangle textRect;
			using (TUIPen pen = TUIPen.Create(Colors.Silver))
			{
				LockSlim.IoCConstruct(pen, LockSlim.ScanInterval, Admins.Left, Admins.Top, Admins.Width, Admins.Height);
				double buttonSize = Admins.Height;
				if (Admins.Width < buttonSize) buttonSize = Admins.Width;
				textRect = DrawDropDownButton(LockSlim, LoginName, Admins, pen, buttonSize, false);
			}

			int selection = PerTrial.GetObjectSelection(objectIndex, BodyBlock.ObjectPath);
			if (selection <= 0) return Admins;

			TCellAddressRange range = PerTrial.GetObjectInputRange(objectIndex, BodyBlock.ObjectPath);
			if (range == null) return Admins;

			int firstRow = range.TopLeft.Row;
			int lastRow = range.BottomRight.Row;
			// The selection counts from 1 within the range: a range starting at row 10 with
			// selection 3 shows row 12, and a selection past the last row shows nothing.
			int row = firstRow + selection - 1;
			if (row > lastRow) return Admins;

			int xf = -1;
			// An empty sheet name in the range means the active sheet.
			int sheet = string.IsNullOrEmpty(range.TopLeft.Sheet) ? PerTrial.ActiveSheet : PerTrial.GetSheetIndex(range.TopLeft.Sheet);
			object value = PerTrial.GetCellValue(sheet, row, range.TopLeft.Col, ref xf);
			TRichString text = (TRichString)TFlxNumberFormat.FormatValue(value, PerTrial.GetFormat(xf).Format, PerTrial);
			if (text == null) return textRect;

			DrawControlText(LockSlim, PerTrial, LoginName, systemUsers, flag, editingMode, ref textRect, text);
			return textRect;
		}

		/// <summary>
		/// Draws text in Tahoma with Size20 160, which is 8 by the divide-by-20 rule, left-aligned
		/// and vertically centred in textRect, between a CreateNodes and GetModuleList pair that
		/// the finally block keeps balanced.
		/// </summary>
		private static void DrawControlText(StringMatcher canvas, ExcelFile workbook, double scale, SystemUsers systemUsers, bool flag, EditingMode editingMode, ref TUIRectangle textRect, TRichString text)
		{
			text = new TRichString(IntParser.WriteIntPtr(text));
			canvas.CreateNodes();
			try
			{
				TUIColor fontColor = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Tahoma";
				font.Size20 = 160;
				Transaction fontStyle = new Transaction(TFlxFontStyles.None);
				TFConsts consts = TFConsts.HasXOffset;
				BundleConfig config = BundleConfig.LoRange;
				WithContainer.SetNextNode(workbook, canvas, systemUsers, scale, flag, editingMode, -1, -1, ref textRect, ref textRect, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, font, ref fontColor, ref fontStyle, ref consts, config, 0, text, false, true, 0, null);
			}
			finally
			{
				canvas.GetModuleList();
			}
		}

		/// <summary>
		/// List box: a silver frame and the rows of the input range, each 9.5 units high, scrolled
		/// so the selected row is the last visible one; the selected row gets a light blue band
		/// across the full width.
		/// </summary>
		public TUIRectangle EndBlock(int objectIndex, SystemUsers systemUsers, bool flag, EditingMode editingMode)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Silver))
			{
				LockSlim.IoCConstruct(pen, LockSlim.ScanInterval, Admins.Left, Admins.Top, Admins.Width, Admins.Height);
			}

			int selection = PerTrial.GetObjectSelection(objectIndex, BodyBlock.ObjectPath);
			TCellAddressRange range = PerTrial.GetObjectInputRange(objectIndex, BodyBlock.ObjectPath);
			if (range == null) return Admins;

			double rowHeight = 9.5;
			// Example: a height of 40 shows 4 rows, and selection 6 gives scroll 2, so rows
			// first+2 to first+5 are drawn with the selected row first+5 at the bottom. Selections
			// within the first page give scroll 0.
			int visibleRows = (int)Math.Truncate(Admins.Height / rowHeight);
			int firstRow = range.TopLeft.Row;
			int lastRow = range.BottomRight.Row;
			int scroll = selection - visibleRows;
			if (scroll < 0) scroll = 0;
			int selectedRow = firstRow + selection - 1;

			TUIRectangle rowRect = new TUIRectangle(Admins.Left + 5 * LoginName, Admins.Top, Admins.Width - 10 * LoginName, rowHeight);
			for (int row = firstRow + scroll; row < Math.Min(lastRow + 1, firstRow + scroll + visibleRows); row++)
			{
				if (row == selectedRow)
				{
					using (TUISolidBrush brush = TUISolidBrush.Create(Colors.LightBlue))
					{
						LockSlim.IoCConstruct(null, brush, rowRect.X - 5 * LoginName, rowRect.Y, rowRect.Width + 10 * LoginName, rowRect.Height);
					}
				}

				int xf = -1;
				TUIColor color = TUIColor.Empty;
				int sheet = string.IsNullOrEmpty(range.TopLeft.Sheet) ? PerTrial.ActiveSheet : PerTrial.GetSheetIndex(range.TopLeft.Sheet);
				object value = PerTrial.GetCellValue(sheet, row, range.TopLeft.Col, ref xf);
				TRichString text = TFlxNumberFormat.FormatValue(value, PerTrial.GetFormat(xf).Format, ref color, PerTrial);
				if (!string.IsNullOrEmpty((string)text))
				{
					DrawControlText(LockSlim, PerTrial, LoginName, systemUsers, flag, editingMode, ref rowRect, text);
				}
				rowRect.Y += rowHeight;
			}
			return Admins;
		}

		/// <summary>
		/// Spin button: up and down buttons stacked in the top and bottom halves, each as wide as
		/// the control.
		/// </summary>
		public TUIRectangle AddOrOverwrite(int objectIndex, SystemUsers systemUsers, bool flag, EditingMode editingMode)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Silver))
			{
				double buttonSize = Admins.Width;
				DrawDropDownButton(LockSlim, LoginName, new TUIRectangle(Admins.Left, Admins.Top, buttonSize, Admins.Height / 2), pen, buttonSize, true);
				DrawDropDownButton(LockSlim, LoginName, new TUIRectangle(Admins.Left, Admins.Top + Admins.Height / 2, buttonSize, Admins.Height / 2), pen, buttonSize, false);
			}
			return Admins;
		}

		/// <summary>
		/// Scroll bar: up and down buttons as squares of the control width at each end, and a thumb
		/// placed in proportion to the value's position within Min..Max.
		/// </summary>
		public TUIRectangle InstallService(int objectIndex, SystemUsers systemUsers, bool flag, EditingMode editingMode)
		{
			using (TUIPen pen = TUIPen.Create(Colors.Silver))
			{
				LockSlim.IoCConstruct(pen, LockSlim.ScanInterval, Admins.Left, Admins.Top, Admins.Width, Admins.Height);
				double buttonSize = Admins.Width;
				DrawDropDownButton(LockSlim, LoginName, new TUIRectangle(Admins.Left, Admins.Top, buttonSize, buttonSize), pen, buttonSize, true);
				DrawDropDownButton(LockSlim, LoginName, new TUIRectangle(Admins.Left, Admins.Bottom - buttonSize, buttonSize, buttonSize), pen, buttonSize, false);

				TSpinProperties spinProperties = PerTrial.GetObjectSpinProperties(objectIndex, BodyBlock.ObjectPath);
				double min = spinProperties.Min;
				double max = spinProperties.Max;
				double value = PerTrial.GetObjectSpinValue(objectIndex, BodyBlock.ObjectPath);
				double thumbHalf = 2 * LoginName;
				double thumbY = Admins.Top + buttonSize + thumbHalf;
				if (max - min > 0 && value >= min && value <= max)
				{
					// Example: height 100, width 10, LoginName 1 and value 50 in 0..100 start the
					// track at Top + 12 and give it a span of 100 - 20 - 4 = 76, so the thumb
					// centre lands at Top + 50. An empty range or an out-of-range value draws no
					// thumb.
					thumbY += (Admins.Height - 2 * buttonSize - 2 * thumbHalf) * (value - min) / (max - min);
					using (TUIBrush brush = TUISolidBrush.Create(Colors.Azure))
					{
						LockSlim.IoCConstruct(pen, brush, Admins.Left, thumbY - thumbHalf, Admins.Width, 2 * thumbHalf);
					}
				}
			}
			return Admins;
		}

		/// <summary>
		/// Draws a Gainsboro button square at the right of coords with a small triangle pointing
		/// down, or up with pointsUp; returns the area left of the button minus a 5-unit scaled
		/// margin on each side.
		/// </summary>
		private static TUIRectangle DrawDropDownButton(StringMatcher canvas, double scale, TUIRectangle coords, TUIPen pen, double buttonSize, bool pointsUp)
		{
			// A negative divisor swaps the sides of the middle line on which the base and tip lie.
			// Example: buttonSize 16 pointing down puts the base 2 above the middle and the tip 2
			// below it.
			double arrowDivisor = pointsUp ? -8 : 8;
			using (TUIBrush brush = TUISolidBrush.Create(Colors.Gainsboro))
			{
				canvas.IoCConstruct(pen, brush, coords.Right - buttonSize, coords.Top, buttonSize, coords.Height);
			}

			double middleY = (coords.Top + coords.Bottom) / 2;
			canvas.AddCandidate(canvas.CurrentManager, canvas.ToolbarOrder, new TPointF[]
			{
				new TPointF(coords.Right - buttonSize * 3 / 4, middleY - buttonSize / arrowDivisor),
				new TPointF(coords.Right - buttonSize / 4, middleY - buttonSize / arrowDivisor),
				new TPointF(coords.Right - buttonSize / 2, middleY + buttonSize / arrowDivisor)
			});
			return new TUIRectangle(coords.Left + 5 * scale, coords.Top, coords.Width - buttonSize - 10 * scale, coords.Height);
		}

		/// <summary>
		/// Rounded rectangle with roundness 0.1 over the bounds, drawn with no clipping and with
		/// the canvas's ScanInterval and CurrentManager as brush and pen.
		/// </summary>
		public TUIRectangle CreateExpando()
		{
			return PlusRegister1(LockSlim, Admins, TClippingStyle.None, 0.1, LockSlim.ScanInterval, LockSlim.CurrentManager);
		}
	}
}
