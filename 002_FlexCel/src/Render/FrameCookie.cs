/*
 * Renders shapes from a spreadsheet onto the canvas object `forbidden`. The shape types include
 * embedded pictures, many preset geometric shapes, freeform paths built from vertex, segment and
 * guide byte arrays, and form controls such as check boxes, option buttons, lists and scroll bars.
 * Most shape methods follow one pattern. They compute vertices from the inherited `area` and the
 * shape's adjust options, where 21600 usually spans a full side, and pass them through
 * TryDestruct. They then draw with the brush from Optimize and the pen from PassThruList under
 * `renderMode`, and return a rectangle for the shape's text, often passed through IgnoreResponse.
 * Pictures flow from ObjectToString into GetMemberNames, and freeform shapes flow from DoBigTest
 * into the segment parser and guide evaluator. Temporary canvas changes are bracketed by
 * GetParents and a matching BuildEvent in a finally block.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;
using System.Runtime.InteropServices;

namespace FlexCel.Render
{
    /// <summary>
    /// Draws autoshapes. There is a correspondence 1-1 between autoshapes and TFlxShapeTypes, so see TFlxShapeType for
    /// a list of these.
    /// </summary>
    internal class FrameCookie: SettingStatus
    {
		#region Drawing pictures
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cv"></param>
		/// <param name="workbook"></param>
		/// <param name="shape"></param>
		/// <param name="mapFunction"></param>
		/// <param name="drawArea"></param>
		/// <param name="shapeArea"></param>
		/// <param name="zoom"></param>
		/// <param name="clippingStyle"></param>
		/// <param name="transparent"></param>
		public FrameCookie(CV_CFL_DATA cv, ExcelFile workbook, TShapeProperties shape, RgbFunction mapFunction, TUIRectangle drawArea, TUIRectangle shapeArea, double zoom, TClippingStyle clippingStyle, bool transparent): base(cv, workbook, shape, mapFunction, drawArea, shapeArea, zoom, clippingStyle, transparent)
		{
		}

		/// <summary>
		/// Draws an image in the canvas.
		/// </summary>
		/// <param name="cv"></param>
		/// <param name="cropArea">Crop area in fixed points.</param>
		/// <param name="transparent"></param>
		/// <param name="brightness"></param>
		/// <param name="contrast"></param>
		/// <param name="gamma"></param>
		/// <param name="renderWithTransparentBk"></param>
		/// <param name="biLevel"></param>
		/// <param name="grayscale"></param>
		/// <param name="destRect">Area where the object should be drawn in points.</param>
		/// <param name="imgStream">Stream with the image.</param>
		/// <param name="flipX"></param>
		/// <param name="flipY"></param>
        internal static void GetMemberNames(CV_CFL_DATA cv, TCropArea cropArea, long transparent, int brightness, int contrast, int gamma, TUIColor renderWithTransparentBk, bool biLevel, bool grayscale, TUIRectangle destRect, MemoryStream imgStream, bool flipX, bool flipY)
		{
			// Rewinds the stream so loading starts at the first byte, whatever position the caller
			// left it at.
			imgStream.Position = 0;

			// img belongs to this using block. Any derived image from the grayscale or bilevel
			// conversion is a separate object, disposed in the inner finally. The `resultedImage
			// != img` checks keep the loaded image from being disposed twice.
			using (TUIImage img = StackAlloc(imgStream, destRect))
			{
				try
				{
					bool cropNeeded;
					// The crop rectangle is measured in the loaded image's own pixel size, not in
					// destRect's points.
					TUIRectangle cropRect = PercentEncode(cropArea, new TUIRectangle(0,0,img.Width, img.Height), out cropNeeded);
					// Nothing is drawn when the crop removes the whole image or leaves a zero or
					// negative size. This also covers an image that loaded with zero width or
					// height, since the uncropped rectangle is then empty. Returning here happens
					// before any flip, so no canvas state needs restoring.
					if (!cropNeeded || cropRect.Width <=0 || cropRect.Height <= 0) return;

                    TUIImage resultedImage = img;
                    try
                    {
                        // After the pixels are converted, imgStream is cleared, so SetWithBuffer
                        // receives only the converted image and not the original encoded bytes.
                        if (grayscale)
                        {
                            resultedImage = img.ConvertToGrayscale();
                            imgStream = null;
					    }

					    // When both grayscale and biLevel are set, the bilevel conversion runs on
					    // the grayscale result. The intermediate grayscale image is disposed as
					    // soon as it has been replaced.
					    if (biLevel)
					    {
						    imgStream = null;
						    TUIImage biLevelImage = resultedImage;
						    try
						    {
							    biLevelImage = resultedImage.ConvertToBiLevel();
						    }
						    finally
						    {
							    if (resultedImage != img) resultedImage.Dispose();
							    resultedImage = biLevelImage;
						    }
					    }

					    // AsyncStepInto changes canvas state only when flipX or flipY is set. The
					    // finally block below calls BuildEvent under exactly the same condition,
					    // so the two tests must stay in step or the canvas state stack goes out of
					    // balance.
					    TUIRectangle r = AsyncStepInto(cv, destRect, flipX, flipY);

					    try
					    {
                            // cropRect is in image pixels and r is in points. Transparency,
                            // brightness, contrast and gamma are passed through exactly as read
                            // from the shape options.
                            cv.SetWithBuffer(resultedImage, r, cropRect, transparent, brightness, contrast, gamma, renderWithTransparentBk, imgStream);
					    }
					    finally
					    {
						    if (flipX || flipY)
						    {
							    cv.BuildEvent();
						    }
					    }
                    }
                    finally
                    {
                        if (resultedImage != img)
                        {
                            resultedImage.Dispose();
                            resultedImage = null;
                        }
                    }
                }
				catch (ExternalException e)
				{
					// A corrupt image raising ExternalException or FlexCelException is reported
					// through the trace only when RankCodeKey is set. Otherwise it is swallowed,
					// so rendering of the remaining shapes continues.
					if (FlexCelTrace.RankCodeKey) FlexCelTrace.ComputeSum(new TRenderCorruptImageError(e.Message));
				}
				catch (FlexCelException e)
				{
					if (FlexCelTrace.RankCodeKey) FlexCelTrace.ComputeSum(new TRenderCorruptImageError(e.Message));
				}
			}
		}

        /// <summary>
        /// Crop values are 16.16 fixed-point fractions of the image side, where 65536 means the
        /// whole side. Example: a 200×100 image with CropFromLeft 16384 and CropFromBottom 32768
        /// gives left 50, right 200, top 0 and bottom 100−50=50, so the result is (50,0,150,50).
        /// With all four values zero, the full image rectangle comes back unchanged. cropNeeded
        /// becomes false when the crop starts past the image or its edges cross, which means
        /// nothing visible is left.
        /// </summary>
        private static TUIRectangle PercentEncode(TCropArea ca, TUIRectangle imgRect, out bool cropNeeded)
		{
			cropNeeded = true;
			if (ca.CropFromLeft != 0 || ca.CropFromRight != 0 || ca.CropFromTop != 0 || ca.CropFromBottom != 0)
			{
				double cy = imgRect.Height;
				double fpy = cy / 65536.0;
                double cx = imgRect.Width;
				double fpx = cx / 65536.0;

				double left = ca.CropFromLeft * fpx;
				double top = ca.CropFromTop * fpy;
				double right = cx - ca.CropFromRight * fpx;
				double bottom = cy - ca.CropFromBottom * fpy;

				if (left > cx) cropNeeded = false;
				if (top > cy) cropNeeded = false;
				if (right < left) cropNeeded = false;
				if (bottom < top) cropNeeded = false;


				return new TUIRectangle(left,top, right-left, bottom-top);
			}
			else return imgRect;
		}

		/// <summary>
		/// Applies the flip transform to the canvas and returns the transformed destRect.
		/// </summary>
		/// <param name="cv"></param>
		/// <param name="destRect"></param>
		/// <param name="flipX"></param>
		/// <param name="flipY"></param>
		/// <returns></returns>
        private static TUIRectangle AsyncStepInto(CV_CFL_DATA cv, TUIRectangle destRect, bool flipX, bool flipY)
		{
			// Without a flip, destRect is returned unchanged and the canvas is not touched, which
			// is why GetMemberNames skips BuildEvent in that case.
			if (!flipX && !flipY) return destRect;

			// GetParents here is matched by the BuildEvent call in GetMemberNames' finally block.
			// This is the same bracket this class uses around other temporary canvas changes, so
			// the flip applies only to this one image.
			cv.GetParents();
			TPointF ret;
			// Each branch negates the flipped axes and maps the corner that becomes top-left after
			// negation. Example with both flips and destRect (10,20,100,50): the corner (110,70)
			// maps to (−110,−70). A 100×50 rectangle from there spans −110..−10 by −70..−20, which
			// is the mirror image of the original area.
			if (flipX)
			{
				if (flipY)
				{
					cv.HasClaims(-1,-1);
					var matrix = new double[]{-1,0,0,-1,0,0};
					ret = cv.DoSend(new TPointF(destRect.Right, destRect.Bottom), matrix);
				}
				else
				{
					cv.HasClaims(-1,1);
					var matrix = new double[]{-1,0,0,1,0,0};
					ret = cv.DoSend(new TPointF(destRect.Right, destRect.Top), matrix);
				}
			}
			else
			{
				cv.HasClaims(1,-1);
				var matrix = new double[]{1,0,0,-1,0,0};
				ret = cv.DoSend(new TPointF(destRect.Left, destRect.Bottom), matrix);
			}
			// Width and height keep their original values; only the origin moves into the mirrored
			// coordinates.
			return new TUIRectangle(ret.X, ret.Y, destRect.Width, destRect.Height);
		}

		/// <summary>
		/// Loads the image detecting the format, ie if it's an image or a metafile.
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="bounds">Area where we are going to draw the image. (Width and height in points).</param>
		/// <returns></returns>
        private static TUIImage StackAlloc(MemoryStream stream, TUIRectangle bounds)
		{
			TUIImage img = TUIImage.FromStream(stream);

			try
			{
				// An image with no size is handed back as is; the crop check in GetMemberNames
				// then stops it from being drawn.
				if (img.Width <= 0 || img.Height <= 0) return img;
				// Only metafiles are rasterized, and only when they exceed twice the target width
				// or height in points. Example: for a 300-point-wide area, a metafile 700 units
				// wide goes through RasterMetafile, while one 500 units wide is kept as vector
				// data.
				if (img.IsMetafile && (img.Width > bounds.Width * 2.0 || img.Height > bounds.Height * 2.0))
				{
					try
					{
						return img.RasterMetafile(bounds);
					}
					finally
					{
						img.Dispose();
						// Clearing img after disposal keeps the catch block from disposing it a
						// second time if RasterMetafile throws.
						img = null;
					}
				}
			}
			catch 
			{
				// Any failure while inspecting or converting disposes the loaded image before
				// rethrowing, because the caller's using block never received it.
				if (img != null) img.Dispose();
				throw;
			}
			return img;
		}


		/// <summary>
		/// Reads the crop values from the shape options.
		/// </summary>
		/// <param name="props">Shape options.</param>
		/// <returns></returns>
        private static TCropArea ParseUndefined(TShapeOptionList props)
		{
			// Each of the four crop options is read independently. An option absent from the list
			// leaves its field as the new TCropArea holds it, and a present value is cast from
			// JobTitle to int.
			TCropArea ca = new TCropArea();
            GuidList cropFromRight = props[TShapeOption.cropFromRight];
            if (cropFromRight != null) ca.CropFromRight = (int)cropFromRight.JobTitle;
            GuidList cropFromTop = props[TShapeOption.cropFromTop];
            if (cropFromTop != null) ca.CropFromTop = (int)cropFromTop.JobTitle;
            GuidList cropFromLeft = props[TShapeOption.cropFromLeft];
			if (cropFromLeft != null) ca.CropFromLeft = (int)cropFromLeft.JobTitle;
            GuidList cropFromBottom = props[TShapeOption.cropFromBottom];
            if (cropFromBottom != null) ca.CropFromBottom = (int)cropFromBottom.JobTitle;
			return ca;
		}

		/// <summary>
		/// Draws a picture.
		/// </summary>
		internal void ObjectToString(IEmbeddedObjects eo, int imgIndex, bool onlyInvalid)
		{
			// imgType stays Unknown unless GetImage sets it. In that case only the brush and pen
			// parts below run, and no picture is drawn.
			TXlsImgType imgType = TXlsImgType.Unknown;
			using (MemoryStream stream = new MemoryStream())
			{
				try
				{
					eo.GetImage(imgIndex, shape.ObjectPath, ref imgType, stream, true);

					// GetImage has just written into the stream, so it is rewound before anything
					// reads it.
					stream.Position = 0;

					using (TUIPen pen = TestStringCtor(false))
					{
						using (TUIBrush brush = ClassInit(onlyInvalid))
						{
							TCropArea ca = ParseUndefined(shape.ShapeOptions);
							// Two rendering paths are selected by FatalCounter.Indirect. In the
							// ThenBy path, the area is filled with the brush first, then the
							// picture is drawn with no background colour, and finally the pen
							// outlines the area on top of the picture.
							if (FatalCounter.Indirect == ProcessEntry32.ThenBy)
							{
								if (brush != null) forbidden.MakeJoinText(brush, area);
								if (imgType != TXlsImgType.Unknown)
								{
									// The contrast default is 65536 and the brightness and gamma
									// defaults are 0. The pictureActive option is read twice, with
									// 1 and with 2, to supply the biLevel and grayscale flags.
									GetMemberNames(forbidden, ca,
										shape.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
										shape.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
										shape.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
										shape.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
										TUIColor.Empty,
										shape.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
										shape.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
										area,
										stream,
										shape.FlipH,
										shape.FlipV);
								}
								// The outline is drawn after the picture so the picture cannot
								// cover it.
								if (pen != null) forbidden.OnDrop(pen, area.Left, area.Top, area.Width, area.Height);
							}
							else
							{
								// In this path, a shape with a pen only gets the brush over its
								// area and no picture. A shape without a pen gets the picture,
								// using the brush colour as the transparent background.
								if (pen != null) 
								{
									forbidden.MakeJoinText(brush, area);
								}
								else if (imgType != TXlsImgType.Unknown)
								{
									// Gray is the background when the brush is null or not a solid
									// brush; otherwise the solid brush's colour is used.
									TUIColor color = Colors.Gray;
									TUISolidBrush sb = brush as TUISolidBrush;
									if (sb != null) color = sb.Color;

									GetMemberNames(forbidden, ParseUndefined(shape.ShapeOptions),
										shape.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
										shape.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
										shape.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
										shape.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
										color,
										shape.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
										shape.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
										area,
										stream,
										shape.FlipH,
										shape.FlipV);
								}
							}
						}
					}
				}
				catch (FileNotFoundException e)
				{
					// Only FileNotFoundException is caught and traced here; other exceptions from
					// GetImage or drawing propagate to the caller.
					if (FlexCelTrace.RankCodeKey) FlexCelTrace.ComputeSum(new TRenderErrorDrawingImageError(e.Message));
                }
            }
		}

		#endregion Drawing pictures

		#region Drawing other autoshapes

        /// <summary>
        /// Fills and outlines the area.
        /// </summary>
        internal void CheckNext()
        {
            // The fill uses MakeSafe with the current renderMode. The outline is drawn only in
            // Include mode, so in other clipping styles this method only runs the fill call.
            using (TUIBrush theFill = Optimize())
            {
                if (theFill != null) forbidden.MakeSafe(theFill, area, renderMode);
            }

            using (TUIPen theShadow = PassThruList())
            {
                if (theShadow != null && renderMode == TClippingStyle.Include) forbidden.OnDrop(theShadow, area.X, area.Y, area.Width, area.Height);
            }
        }

        internal TUIRectangle CreateResponse()
        {
            // The default adjust value 3424 over 10800 gives about 0.317, the fraction of half the
            // shorter side that Stringify cuts from each corner.
            double adjustment = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush theFill = Optimize())
            {
                using (TUIPen theShadow = PassThruList())
                {
                    return Stringify(forbidden, area, renderMode, adjustment, theFill, theShadow);
                }
            }
        }

        public static TUIRectangle Stringify(CV_CFL_DATA cv, TUIRectangle rect, TClippingStyle rm, double adjustment, TUIBrush fill, TUIPen shadow)
		{
			// Example: a 100×60 rectangle with adjustment 0.317 gives cutSize 30×0.317≈9.51. The
			// straight runs are then 100−19.02 across and 60−19.02 down.
			double cutSize = Math.Min(rect.Width, rect.Height)/2 * adjustment;

			// There are 25 slots: the start point plus four ShowErrorBox calls writing six points
			// each, at 1–6, 7–12, 13–18 and 19–24. The last two arguments of each call are the
			// straight offset to the next corner. The walk goes right along the top, down the
			// right side, left along the bottom and up the left side.
			TPointF[] top = new TPointF[5 * 5];
			top[0] = new TPointF(rect.X + cutSize, rect.Y);
			SharpenData.ShowErrorBox(top, 1, cutSize, 1, rect.Width - 2*cutSize, 0);
			SharpenData.ShowErrorBox(top, 7, cutSize, 2, 0, rect.Height - 2*cutSize);
			SharpenData.ShowErrorBox(top, 13, cutSize, 3, -(rect.Width - 2*cutSize), 0);
			SharpenData.ShowErrorBox(top, 19, cutSize, 0, 0, -(rect.Height - 2*cutSize));

			cv.DeleteList(shadow, fill, top, true, rm);
			// The text rectangle is inset by a third of cutSize on every side; with the 9.51
			// example above that is about 3.17.
			return new TUIRectangle(rect.X + cutSize/3, rect.Y + cutSize/3, rect.Width - 2 * cutSize/3, rect.Height - 2 * cutSize/3);
		}

        internal void AddEvent(double hit)
		{
            GetMantissa(hit, false);
		}


        /// <summary>
        /// Builds a three-point triangle. l and r swap under FlipH. b, the apex side, and t, the
        /// base side, swap when FlipV and flipV1 differ. With no flips and flipV1 false, the apex
        /// is on the top edge and the base runs along the bottom. StartManually passes flipV1 true
        /// to put the apex on the bottom edge instead.
        /// </summary>
        internal void GetMantissa(double hitLeft, bool flipV1)
        {
            TPointF[] selection = new TPointF[3];
            double l = shape.FlipH ? area.Right : area.Left;
            double r = shape.FlipH ? area.Left : area.Right;
            double b = shape.FlipV ^ flipV1 ? area.Bottom : area.Top;
            double t = shape.FlipV ^ flipV1 ? area.Top : area.Bottom;

            // hitLeft is the apex offset from the visual left edge. Under FlipH, l is the right
            // edge, so the offset is negated to move leftwards from it.
            double hitLeftR = shape.FlipH ? -hitLeft : hitLeft;

            selection[0] = new TPointF(l + hitLeftR, b);
            selection[1] = new TPointF(l, t);
            selection[2] = new TPointF(r, t);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, selection, renderMode);
                }
            }
        }

		internal TUIRectangle PutBlock()
		{
			// The default adjust value 10800 over 21600 is 0.5, which puts the apex at mid-width.
			// Example: width 365 gives an apex 182.5 from the left.
			double adjustment = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;

			double width1 = area.Width * adjustment;

            AddEvent(width1);

			// With adjustment 0.5 the first term is 0, so for width 365 the text box starts 100
			// points in and is 165 wide. It starts at half the height and is a third of the height
			// tall.
			TUIRectangle ret = new TUIRectangle(area.Left + (adjustment  - 0.5)*area.Width/2 + area.Width /(3.65), area.Top + area.Height /2, area.Width * (1.65 / 3.65), area.Height * 1.0 / 3.0);

			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle GenerateCall()
		{
			 // An apex offset of 0 puts the apex over the left corner, or over the right corner
			 // under FlipH.
			 AddEvent(0);
			 TUIRectangle ret = new TUIRectangle(area.Left  + (area.Width)/8 , area.Top + area.Height * 0.58, area.Width * 0.45, area.Height * 0.325);
			 IgnoreResponse(ref ret, area, shape);
			 return ret;
		}

		internal TUIRectangle GetPopDelta()
		{
			double halfWidth = area.Width / 2.0;
            double halfHeight = area.Height / 2.0;
			// AcquireToken receives the top-left corner and the two half sizes of the area. The
			// returned points are drawn as a closed path.
			TPointF[] expLightInfo = SharpenData.AcquireToken(area.X, area.Y, halfWidth, halfHeight);
            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);
                }
            }

            // The text rectangle is inset by a third of each radius. For a 120×60 area that is 20
            // horizontally and 10 vertically.
            return new TUIRectangle(area.X + halfWidth / 3, area.Y + halfHeight / 3, area.Width - 2 * halfWidth / 3, area.Height - 2 * halfHeight / 3);
		}

		internal TUIRectangle Parenthesized()
		{
			// The endpoints are swapped by the flips so the line runs between the corners the
			// flipped shape would connect. The line is drawn only in Include mode, and the full
			// area is returned for text.
			double l = shape.FlipH ? area.Right : area.Left;
			double r = shape.FlipH ? area.Left : area.Right;
			double t = shape.FlipV ? area.Bottom : area.Top;
			double b = shape.FlipV ? area.Top : area.Bottom;

            using (TUIPen shadow = PassThruList())
            {
                if (renderMode == TClippingStyle.Include) forbidden.ReadAttributes(shadow, l, t, r, b);
            }
			return area;
		}

		internal TUIRectangle RunTestIn()
		{
			TPointF[] polygon = new TPointF[4];
			// The vertices are the midpoints of the four sides, giving a diamond. Its text
			// rectangle is the central half of the area.
			polygon[0] = new TPointF(area.Left + area.Width/2, area.Top);
			polygon[1] = new TPointF(area.Right , area.Top + area.Height/2);
			polygon[2] = new TPointF(area.Left + area.Width/2, area.Bottom);
			polygon[3] = new TPointF(area.Left, area.Top + area.Height/2);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }

            TUIRectangle ret = new TUIRectangle(area.Left + area.Width/4, area.Top + area.Height/4, area.Width/2, area.Height/2);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

        internal TUIRectangle GetMimeMapping(long hitAdjustment)
		{
			// Example: the default adjust 5400 on a 200-wide area gives width1 50. The top edge
			// starts 50 in from the left and the bottom edge ends 50 short of the right, giving a
			// parallelogram. The text rectangle drops 50 on each side.
			double width1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, hitAdjustment) * area.Width/21600;

			TPointF[] polygon = new TPointF[4];
			polygon[0] = new TPointF(area.Left + width1, area.Top);
			polygon[1] = new TPointF(area.Right, area.Top);
			polygon[2] = new TPointF(area.Right - width1, area.Bottom);
			polygon[3] = new TPointF(area.Left, area.Bottom);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }

			TUIRectangle ret = new TUIRectangle(area.Left + width1, area.Top, area.Width - 2*width1, area.Height);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle BuildGraph(long hitAdjustment, bool flipH1)
		{
			// The top edge is full width and the bottom is narrowed by width1 at both ends. When
			// flipH1 is set, TestMapMember is applied to the vertices after TryDestruct.
			double width1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, hitAdjustment) * area.Width / 21600;

			TPointF[] polygon = new TPointF[4];
			polygon[0] = new TPointF(area.Left, area.Top);
			polygon[1] = new TPointF(area.Right, area.Top);
			polygon[2] = new TPointF(area.Right - width1, area.Bottom);
			polygon[3] = new TPointF(area.Left + width1, area.Bottom);

            TryDestruct(ref polygon, area, shape);

            if (flipH1) TestMapMember(ref polygon, area);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }
            
            TUIRectangle ret = new TUIRectangle(area.Left + width1, area.Top, area.Width - 2 * width1, area.Height);
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }



		internal TUIRectangle GetAllServers()
		{
			// The cut is a fraction of the shorter side, so corners stay square-ish on long
			// shapes. Example: the default 6171 on a 200×100 area gives 6171×100/21600≈28.6, which
			// is cut from each of the eight corners.
			double l = Math.Min(area.Width, area.Height);

			double width1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * l / 21600;

			TPointF[] polygon = new TPointF[8];
			polygon[0] = new TPointF(area.Left + width1, area.Top);
			polygon[1] = new TPointF(area.Right - width1, area.Top);
			polygon[2] = new TPointF(area.Right, area.Top + width1);
			polygon[3] = new TPointF(area.Right, area.Bottom - width1);
			polygon[4] = new TPointF(area.Right - width1, area.Bottom);
			polygon[5] = new TPointF(area.Left + width1, area.Bottom);
			polygon[6] = new TPointF(area.Left, area.Bottom - width1);
			polygon[7] = new TPointF(area.Left, area.Top + width1);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }
            TUIRectangle ret = new TUIRectangle(area.Left + width1 / 2, area.Top + width1 / 2, area.Width - width1, area.Height - width1);
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }

		internal TUIRectangle TryFindParent(long hitAdjustment)
		{  
            // The six points form a hexagon whose left and right tips sit at mid-height. width1
            // scales with the width only, so the tips stay horizontal whatever the height.
            double width1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, hitAdjustment) * area.Width/21600;

			TPointF[] polygon = new TPointF[6];
			polygon[0] = new TPointF(area.Left + width1, area.Top);
			polygon[1] = new TPointF(area.Right - width1, area.Top);
			polygon[2] = new TPointF(area.Right, area.Top + area.Height/2);
			polygon[3] = new TPointF(area.Right - width1, area.Bottom);
			polygon[4] = new TPointF(area.Left + width1, area.Bottom);
			polygon[5] = new TPointF(area.Left, area.Top + area.Height/2);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }


            TUIRectangle ret = new TUIRectangle(area.Left + width1 / 2, area.Top + width1 / 2, area.Width - width1, area.Height - width1);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

		internal TUIRectangle Shorthand()
		{

			// The proportions are fixed and no adjust option is read. The side vertices sit 3/8
			// down, and the bottom corners sit 6/31 of the width in from each side.
			double height1 = area.Height * 3/8;
			double width1 = area.Width *6/31;

			TPointF[] polygon = new TPointF[5];
			polygon[0] = new TPointF(area.Left + area.Width/2, area.Top);
			polygon[1] = new TPointF(area.Right, area.Top + height1);
			polygon[2] = new TPointF(area.Right - width1, area.Bottom);
			polygon[3] = new TPointF(area.Left + width1, area.Bottom);
			polygon[4] = new TPointF(area.Left, area.Top + height1);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }


            TUIRectangle ret = new TUIRectangle(area.Left + width1, area.Top + height1*2/3, area.Width - 2 * width1, area.Height - height1*2/3);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

		internal TUIRectangle CompareBinary()
		{
			double l = Math.Min(area.Width, area.Height);

			// width1 defaults to a quarter of the shorter side (5400/21600). The twelve points
			// notch a square of that size out of each corner, giving a cross. The text box is the
			// central region inside the notches.
			double width1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * l / 21600;

			TPointF[] polygon = new TPointF[12];
			polygon[0] = new TPointF(area.Left + width1, area.Top);
			polygon[1] = new TPointF(area.Right - width1, area.Top);
			polygon[2] = new TPointF(area.Right - width1, area.Top + width1);
			polygon[3] = new TPointF(area.Right, area.Top + width1);
			polygon[4] = new TPointF(area.Right, area.Bottom - width1);
			polygon[5] = new TPointF(area.Right - width1, area.Bottom - width1);
			polygon[6] = new TPointF(area.Right - width1, area.Bottom);
			polygon[7] = new TPointF(area.Left + width1, area.Bottom);
			polygon[8] = new TPointF(area.Left + width1, area.Bottom - width1);
			polygon[9] = new TPointF(area.Left, area.Bottom - width1);
			polygon[10] = new TPointF(area.Left, area.Top + width1);
			polygon[11] = new TPointF(area.Left + width1, area.Top + width1);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }

			TUIRectangle ret = new TUIRectangle(area.Left + width1, area.Top + width1, area.Width - 2 *width1, area.Height - 2 * width1);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

		internal TUIRectangle CopyStream(bool flipH1)
		{
			// height1 defaults to a quarter of the height. polygon1 is the body: a start point,
			// then points written by ExecuteHooks and Unprotect calls in slots 1–18. polygon2 is a
			// closed curve across the top band, built from four Unprotect calls of three points
			// each after its start point.
			double height1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * area.Height / 21600;

			TPointF[] polygon1 = new TPointF[19];
			polygon1[0] = new TPointF(area.X , area.Bottom - height1/2);
			SharpenData.ExecuteHooks(polygon1, 1, area.Width/2, height1/2, 0, 0, -(area.Height - height1));
			SharpenData.Unprotect(polygon1, 7, area.Width/2, height1/2, 1);
			SharpenData.ExecuteHooks(polygon1, 10, area.Width/2, height1/2, 2, 0, area.Height - height1);
			SharpenData.Unprotect(polygon1, 16, area.Width/2, height1/2, 3);

            TryDestruct(ref polygon1, area, shape);

			TPointF[] polygon2 = new TPointF[13];
			polygon2[0] = new TPointF(area.Right , area.Top + height1/2);
			SharpenData.Unprotect(polygon2, 1, area.Width/2, height1/2, 2);
			SharpenData.Unprotect(polygon2, 4, area.Width/2, height1/2, 3);
			SharpenData.Unprotect(polygon2, 7, area.Width/2, height1/2, 0);
			SharpenData.Unprotect(polygon2, 10, area.Width/2, height1/2, 1);

            TryDestruct(ref polygon2, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, polygon1, true, renderMode);

                    // With flipH1, polygon2 is filled with the brush from AddStatement, outlined
                    // by the same pen. Otherwise it is only outlined, and only when IsCorStepper
                    // allows it for the current fill.
                    if (flipH1)
                    {
                        using (TUIBrush topFill = AddStatement(false, HoistedField.FnDo3))
                        {
                            forbidden.DeleteList(shadow, topFill, polygon2, true, renderMode);
                        }
                    }
                    else if (IsCorStepper(fill != null))
                    {
                        forbidden.DeleteList(shadow, null, polygon2, true, renderMode);
                    }
                }
            }

            // The text rectangle starts below the top band and leaves 1.5×height1 out of the
            // height.
            TUIRectangle ret = new TUIRectangle(area.Left, area.Top + height1, area.Width, area.Height - height1*3/2);
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }

		#region fillNeededmap
		/// <summary>
		/// Remaps one colour channel by a linear formula chosen by type, rounds it and clamps it to
		/// 0..255. Any other type leaves the value unchanged. Examples for 100: type 2 gives 162,
		/// type 1 gives ceil(100+50−20)=130, type −1 gives 80, and type −2 gives 60. Type 1 on 255
		/// gives 254.
		/// </summary>
		internal static int GenLocal(int val, int type)
		{
			int ret = val;
			switch(type)
			{
				//y = 0.6047x + 101.49
				case 2:
					ret = (int)Math.Round(0.6047 * val + 101.49);
					break;

				//y = x + 50 - x/5
				case 1:
					ret = (int)Math.Ceiling(val + 50 - val/5.0);
					break;
				
				//y = 0.8031x + 0.1113
				case -1:
					ret = (int)Math.Round(0.8031 * val + 0.1113);
					break;

				//y = 0.6x - 0.1184
				case -2:
					ret = (int)Math.Round(0.6 * val - 0.1184);
					break;
			}
			if (ret > 255) return 255;
			if (ret < 0) return 0;
			return ret;
		}

		private static TUIBrush HandleRequest(TUIBrush original, ref TUIBrush modified, int v)
		{
			return GetScriptSite(original, ref modified, v, ProcessEntry32.ThenBy);
		}

		/// <summary>
		/// Returns the original brush unless sensorType is ThenBy and the brush is solid. In that
		/// case a new brush with each RGB channel remapped by GenLocal and alpha kept is stored in
		/// modified and returned. Callers dispose only modified, so the original brush, owned by
		/// their using block, is never disposed twice.
		/// </summary>
		private static TUIBrush GetScriptSite(TUIBrush original, ref TUIBrush modified, int v, ProcessEntry32 sensorType)
		{
			if (sensorType != ProcessEntry32.ThenBy) return original;
			TUISolidBrush  sb = original as TUISolidBrush;
			if (sb != null)
			{
				TUIColor c = sb.Color;
				modified = TUISolidBrush.Create(TUIColor.FromArgb(c.A, GenLocal(c.R, v), GenLocal(c.G, v), GenLocal(c.B, v)));
				return modified;
			}
			return original;
		}
		#endregion fillNeededMap

		internal TUIRectangle ReadIntFixed()
		{
			double l = Math.Min(area.Width, area.Height);
			// width1 defaults to a quarter of the shorter side. polygon is the front face,
			// polygon2 the strip along the top and polygon3 the strip along the right side. All
			// three meet at the inner corner (Right−width1, Top+width1).
			double width1 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * l / 21600;

			TPointF[] polygon = new TPointF[4];
			polygon[0] = new TPointF(area.Left, area.Top + width1);
			polygon[1] = new TPointF(area.Right - width1, area.Top + width1);
			polygon[2] = new TPointF(area.Right - width1, area.Bottom);
			polygon[3] = new TPointF(area.Left, area.Bottom);

            TryDestruct(ref polygon, area, shape);

			TPointF[] polygon2 = new TPointF[4];
			polygon2[0] = new TPointF(area.Left, area.Top + width1);
			polygon2[1] = new TPointF(area.Right - width1, area.Top + width1);
			polygon2[2] = new TPointF(area.Right, area.Top);
			polygon2[3] = new TPointF(area.Left + width1, area.Top);

            TryDestruct(ref polygon2, area, shape);

			TPointF[] polygon3 = new TPointF[4];
			polygon3[0] = new TPointF(area.Right - width1, area.Top + width1);
			polygon3[1] = new TPointF(area.Right, area.Top);
			polygon3[2] = new TPointF(area.Right , area.Bottom - width1);
			polygon3[3] = new TPointF(area.Right -width1, area.Bottom);

            TryDestruct(ref polygon3, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);

                    // The top strip uses the brush remapped with type 1 and the side strip uses
                    // type −1. Each derived brush is disposed in its own finally block so a
                    // drawing failure cannot leak it.
                    TUIBrush darkFill = null;
                    try
                    {
                        forbidden.GetCommit(shadow, GetScriptSite(fill, ref darkFill, 1, FatalCounter.Indirect), polygon2, renderMode);
                    }
                    finally
                    {
                        if (darkFill != null) darkFill.Dispose();
                        darkFill = null;
                    }

                    TUIBrush lightFill = null;
                    try
                    {
                        forbidden.GetCommit(shadow, GetScriptSite(fill, ref lightFill, -1, FatalCounter.Indirect), polygon3, renderMode);
                    }
                    finally
                    {
                        if (lightFill != null) lightFill.Dispose();
                        lightFill = null;
                    }
                }
            }

            TUIRectangle ret = new TUIRectangle(area.Left, area.Top + width1, area.Width - width1, area.Height - width1);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle DestroyCore()
		{
			double l = Math.Min(area.Width, area.Height);
			// cutSize defaults to 2700/21600, an eighth of the shorter side; for a 160×80 area
			// that is 10.
			double cutSize = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) *l / 21600;

            // In the ThenBy path, the area is split into an inner rectangle and four trapezoids,
            // one per edge. The inner rectangle uses the plain brush, and the top, right, bottom
            // and left edges use GenLocal types 1, −2, −1 and 2. Other values of
            // FatalCounter.Indirect draw only the plain full rectangle.
            if (FatalCounter.Indirect == ProcessEntry32.ThenBy)
            {
                TPointF[] polygon = new TPointF[4];
			    polygon[0] = new TPointF(area.Left + cutSize, area.Top + cutSize);
			    polygon[1] = new TPointF(area.Right - cutSize , area.Top + cutSize);
			    polygon[2] = new TPointF(area.Right - cutSize , area.Bottom - cutSize);
			    polygon[3] = new TPointF(area.Left + cutSize, area.Bottom - cutSize);

                TryDestruct(ref polygon, area, shape);

			    TPointF[] polygon2 = new TPointF[4];
			    polygon2[0] = new TPointF(area.Left, area.Top);
			    polygon2[1] = new TPointF(area.Right, area.Top);
			    polygon2[2] = new TPointF(area.Right - cutSize, area.Top + cutSize);
			    polygon2[3] = new TPointF(area.Left + cutSize, area.Top + cutSize);

                TryDestruct(ref polygon2, area, shape);

			    TPointF[] polygon3 = new TPointF[4];
			    polygon3[0] = new TPointF(area.Right, area.Top);
			    polygon3[1] = new TPointF(area.Right , area.Bottom);
			    polygon3[2] = new TPointF(area.Right - cutSize, area.Bottom - cutSize);
			    polygon3[3] = new TPointF(area.Right - cutSize, area.Top + cutSize);

                TryDestruct(ref polygon3, area, shape);

			    TPointF[] polygon4 = new TPointF[4];
			    polygon4[0] = new TPointF(area.Right, area.Bottom);
			    polygon4[1] = new TPointF(area.Left, area.Bottom);
			    polygon4[2] = new TPointF(area.Left + cutSize, area.Bottom - cutSize);
			    polygon4[3] = new TPointF(area.Right - cutSize, area.Bottom - cutSize);

                TryDestruct(ref polygon4, area, shape);

			    TPointF[] polygon5 = new TPointF[4];
			    polygon5[0] = new TPointF(area.Left, area.Bottom);
			    polygon5[1] = new TPointF(area.Left, area.Top);
			    polygon5[2] = new TPointF(area.Left + cutSize, area.Top + cutSize);
			    polygon5[3] = new TPointF(area.Left + cutSize, area.Bottom - cutSize);

                TryDestruct(ref polygon5, area, shape);

                using (TUIBrush emptyFill = Optimize())
                {
                    using (TUIPen shadow = PassThruList())
                    {
                        forbidden.GetCommit(shadow, emptyFill, polygon, renderMode);

                        // The single fill variable is reused for each edge; the finally blocks
                        // dispose and clear it between edges, so each derived brush is released
                        // before the next one is made.
                        TUIBrush fill = null;
                        try
                        {
                            forbidden.GetCommit(shadow, GetScriptSite(emptyFill, ref fill, 1, FatalCounter.Indirect), polygon2, renderMode);
                        }
                        finally
                        {
                            if (fill != null) fill.Dispose();
                            fill = null;
                        }

                        try
                        {
                            forbidden.GetCommit(shadow, GetScriptSite(emptyFill, ref fill, -2, FatalCounter.Indirect), polygon3, renderMode);
                        }
                        finally
                        {
                            if (fill != null) fill.Dispose();
                            fill = null;
                        }

                        try
                        {
                            forbidden.GetCommit(shadow, HandleRequest(emptyFill, ref fill, -1), polygon4, renderMode);
                        }
                        finally
                        {
                            if (fill != null) fill.Dispose();
                            fill = null;
                        }

                        try
                        {
                            forbidden.GetCommit(shadow, HandleRequest(emptyFill, ref fill, 2), polygon5, renderMode);
                        }
                        finally
                        {
                            if (fill != null) fill.Dispose();
                            fill = null;
                        }
                    }
                }
            }
            else
            {
                TPointF[] polygon6 = new TPointF[4];
			    polygon6[0] = new TPointF(area.Left , area.Top);
			    polygon6[1] = new TPointF(area.Right , area.Top);
			    polygon6[2] = new TPointF(area.Right , area.Bottom);
			    polygon6[3] = new TPointF(area.Left, area.Bottom);

                using (TUIBrush fill = Optimize())
			    {
				    using (TUIPen shadow = PassThruList())
				    {
					    forbidden.GetCommit(shadow, fill, polygon6, renderMode);
				    }
			    }
            }

			TUIRectangle ret = new TUIRectangle(area.Left + cutSize, area.Top + cutSize, area.Width - 2*cutSize, area.Height - 2*cutSize);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

		internal TUIRectangle WaitForTimer()
		{
			// The default 18900/21600 leaves f=0.125. On a 200×80 area, width1 is 25 and height1
			// is 10, the size of the cut bottom-right corner.
			double f = (1 - shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900)/21600.0);
			double width1 = f * area.Width;
			double height1 = f * area.Height;

			TPointF[] top = new TPointF[5];
			top[0] = new TPointF(area.Left, area.Top);
			top[1] = new TPointF(area.Right, area.Top);
			top[2] = new TPointF(area.Right, area.Bottom - height1);
			top[3] = new TPointF(area.Right - width1, area.Bottom);
			top[4] = new TPointF(area.Left, area.Bottom);

            TryDestruct(ref top, area, shape);

            TPointF[] bottom = new TPointF[7];
			bottom[0] = new TPointF(area.Right , area.Bottom - height1);
			bottom[1] = new TPointF(area.Right - width1*2.0/4, area.Bottom - height1* 3.0 /4);
			bottom[2] = new TPointF(area.Right - width1*3/4, area.Bottom - height1* 7.0/8);
			bottom[3] = new TPointF(area.Right - width1*3/4, area.Bottom - height1);
			// Repeated points fill the seven slots that DeleteList takes as a curved path: from
			// the cut edge through two interior points back to the corner.
			bottom[4] = bottom[3];
			bottom[5] = new TPointF(area.Right - width1, area.Bottom);
			bottom[6] = bottom[5];

            TryDestruct(ref bottom, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, top, renderMode);

                    // The fold is drawn only when IsCorStepper allows it for the current fill,
                    // using the type −1 remapped brush.
                    if (IsCorStepper(fill != null))
                    {
                        TUIBrush lightFill = null;
                        try
                        {
                            forbidden.DeleteList(shadow, HandleRequest(fill, ref lightFill, -1), bottom, true, renderMode);
                        }
                        finally
                        {
                            if (lightFill != null) lightFill.Dispose();
                            lightFill = null;
                        }
                    }
                }
            }

            TUIRectangle ret = new TUIRectangle(area.Left, area.Top, area.Width, area.Height - height1);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

        internal TUIRectangle Indenting()
		{
			// height1 is the signed curve depth. The default 17400 gives (17400−16500)/10000=0.09
			// of the height, and values below 16500 make it negative.
			double height1 = (shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * area.Height;

			double w = area.Width/2;
			double h = area.Height/2;
            TPointF[] expLightInfo = SharpenData.AcquireToken(area.X, area.Y, w, h);

			double eyeWidth = w * 2/17;
			double eyeHeight = h * 2/17;
            TPointF[] expDarkInfo1 = SharpenData.AcquireToken(area.X + area.Width * 9 / 31.0, area.Y + area.Height * 5 / 17.0, eyeWidth, eyeHeight);
            TPointF[] expDarkInfo2 = new TPointF[expDarkInfo1.Length];

			for (int a = 0; a < expDarkInfo1.Length; a ++)
			{
				// The second small ellipse mirrors the first across the vertical centre line: x' =
				// Left + Right − x. Example: with Left 0 and Right 310, an x of 90 becomes 220.
				expDarkInfo2[a] = new TPointF(area.Left + area.Right - expDarkInfo1[a].X, expDarkInfo1[a].Y);
			}

            TryDestruct(ref expDarkInfo1, area, shape);
            TryDestruct(ref expDarkInfo2, area, shape);

            double dx = area.Width / 4;
            // For a negative height1, the stroke starts a quarter width in from the left and uses
            // quadrant codes 0 and 1 instead of 2 and 3, so it bends the other way. Math.Abs keeps
            // the size passed to Unprotect positive.
            double mouthHeight1 = height1 < 0 ? area.Left + dx : area.Right - dx;
            TPointF[] mouth = new TPointF[7];
			mouth[0] = new TPointF(mouthHeight1, area.Top + area.Height * 3 / 4.0);
            SharpenData.Unprotect(mouth, 1, area.Width / 2 - dx, Math.Abs(height1), height1 < 0 ? 0 : 2);
            SharpenData.Unprotect(mouth, 4, area.Width / 2 - dx, Math.Abs(height1), height1 < 0 ? 1 : 3);
            // Copying the endpoints into their neighbouring slots makes the stroke's first and
            // last segments start and end exactly on the endpoints.
            mouth[1] = mouth[0];
			mouth[mouth.Length - 2] = mouth[mouth.Length - 1];

            TryDestruct(ref mouth, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);
                    if (IsCorStepper(fill != null))
                    {
                        forbidden.DeleteList(shadow, null, mouth, false, renderMode);
                        TUIBrush darkFillCreated = null;
                        try
                        {
                            TUIBrush darkFill = HandleRequest(fill, ref darkFillCreated, -1);
                            forbidden.DeleteList(shadow, darkFill, expDarkInfo1, true, renderMode);
                            forbidden.DeleteList(shadow, darkFill, expDarkInfo2, true, renderMode);
                        }
                        finally
                        {
                            if (darkFillCreated != null) darkFillCreated.Dispose();
                            darkFillCreated = null;
                        }
                    }
                }
            }



			return new TUIRectangle(area.X + w/3, area.Y + h/3, area.Width - 2 * w/3, area.Height - 2 * h/3);
		}


		internal TUIRectangle BehaviorToEnd()
		{
			double w = (area.Width/2);
			double h = (area.Height/2);

			// f is the inner ellipse's size as a fraction of the full size. The default 5400 gives
			// f=0.25, so on a 200×100 area the inner radii are 50 and 25, centred in the area.
			double f = 0.5 - shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double w1 = f* area.Width;
			double h1 = f*area.Height;

            TPointF[] expLightInfo = SharpenData.AcquireToken(area.X, area.Y, w, h);
            TPointF[] expDarkInfo = SharpenData.AcquireToken(area.X + w - w1, area.Y + h - h1, w1, h1);

            //outline
            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    // In Include mode, the outer ellipse is drawn and the inner one is excluded.
                    // Exclude mode draws nothing. Any other style excludes the inner ellipse
                    // inside a GetParents/BuildEvent bracket, draws the outer one, and then, with
                    // the bracket closed, outlines the inner ellipse with no brush.
                    switch (renderMode)
                    {
                        case TClippingStyle.Include:
                            forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);
                            forbidden.DeleteList(shadow, fill, expDarkInfo, true, TClippingStyle.Exclude);
                            break;
                        case TClippingStyle.Exclude:
                            break;
                        default:
                            {
                                forbidden.GetParents();
                                try
                                {
                                    forbidden.DeleteList(shadow, fill, expDarkInfo, true, TClippingStyle.Exclude);
                                    forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);
                                }
                                finally
                                {
                                    forbidden.BuildEvent();
                                }

                                forbidden.DeleteList(shadow, null, expDarkInfo, true, renderMode);
                                break;
                            }
                    }
                }
            }

            return new TUIRectangle(area.X + w/3, area.Y + h/3, area.Width - 2 * w/3, area.Height - 2 * h/3);
		}

		internal TUIRectangle GetMotion()
		{
			double w = (area.Width/2);
			double h = (area.Height/2);
			// f is twice the adjust fraction. The default 2400 gives f≈0.222, and the inner
			// ellipse radii are (1−f) times the half sizes. The band between the two ellipses is
			// w−w1 wide, and the slash bar's corner offsets l and t are two thirds of that band.
			double f = (this.shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400)/21600.0)*2;
			double w1 = (1-f)* area.Width/2;
			double h1 = (1-f)*area.Height/2;

            TPointF[] expLightInfo = SharpenData.AcquireToken(area.X, area.Y, w, h);
            TPointF[] expDarkInfo = SharpenData.AcquireToken(area.X + w - w1, area.Y + h - h1, w1, h1);

			TPointF[] slash = new TPointF[4];
			double l = (w - w1)*2/3;
			double t = (h - h1)*2/3;
			slash[0] = new TPointF(area.Left + l, area.Top);
			slash[1] = new TPointF(area.Right, area.Bottom - t);
			slash[2] = new TPointF(area.Right - l, area.Bottom);
			slash[3] = new TPointF(area.Left, area.Top + t);

            TryDestruct(ref slash, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    switch (renderMode)
                    {
                        case TClippingStyle.Include:
                            {
                                forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);
                                forbidden.DeleteList(shadow, fill, expDarkInfo, true, TClippingStyle.Exclude);
                                break;
                            }
                        case TClippingStyle.Exclude:
                            break;
                        // The non-Include path uses three brackets. The first draws the ring with
                        // the inner ellipse excluded. The second excludes the bar and outlines the
                        // inner ellipse, so the bar is not crossed by the outline. The third
                        // restricts drawing to the inner ellipse and draws the bar there. Each
                        // bracket is closed by BuildEvent even if drawing throws.
                        default:
                            {
                                forbidden.GetParents();
                                try
                                {
                                    forbidden.DeleteList(shadow, fill, expDarkInfo, true, TClippingStyle.Exclude);
                                    forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);
                                }
                                finally
                                {
                                    forbidden.BuildEvent();
                                }
                                forbidden.GetParents();
                                try
                                {
                                    forbidden.GetCommit(shadow, forbidden.PropertyNotSet, slash, TClippingStyle.Exclude);
                                    forbidden.DeleteList(shadow, null, expDarkInfo, true, renderMode);
                                }
                                finally
                                {
                                    forbidden.BuildEvent();
                                }
                                forbidden.GetParents();
                                try
                                {
                                    forbidden.DeleteList(shadow, forbidden.PropertyNotSet, expDarkInfo, true, TClippingStyle.Include);
                                    forbidden.GetCommit(shadow, fill, slash, renderMode);
                                }
                                finally
                                {
                                    forbidden.BuildEvent();
                                }
                                break;
                            }
                    }
                }
            }

			return new TUIRectangle(area.X + w/3, area.Y + h/3, area.Width - 2 * w/3, area.Height - 2 * h/3);
        }

        internal TUIRectangle ParseThousands()
        {
            // There are 25 slots. Slots 0–12 are set explicitly, and slot 12 lies on the vertical
            // centre line. The loop then fills slots 13–24 as mirrors of slots 11 down to 0.
            TPointF[] polygon = new TPointF[5 * 4 + 5];
            polygon[0] = new TPointF(area.Left + area.Width / 2, area.Bottom);
            polygon[1] = polygon[0];
            polygon[2] = new TPointF(area.Left + area.Width / 40, area.Top + area.Height * 17 / 48);
            polygon[3] = polygon[2];
            polygon[4] = new TPointF(area.Left, area.Top + area.Height * 13 / 48);

            polygon[5] = new TPointF(area.Left + area.Width * 0 / 80.0, area.Top + area.Height * 8 / 48);
            polygon[6] = new TPointF(area.Left + area.Width * 7/80.0, area.Top + area.Height * 3.0/48);
            polygon[7] = new TPointF(area.Left + area.Width * 14/80.0, area.Top + area.Height * 0.0/48 + 0.5/24.0);
            polygon[8] = new TPointF(area.Left + area.Width / 4, area.Top);

            polygon[9] = new TPointF(area.Left + area.Width / 4, area.Top);
            polygon[10] = new TPointF(area.Left + area.Width / 4, area.Top);
            polygon[11] = new TPointF(area.Left + area.Width * 64 / 160.0, area.Top + area.Height * 0 / 48);
            polygon[12] = new TPointF(area.Left + area.Width / 2, area.Top + area.Height * 5 / 48);

            //Mirror
            for (int a = ((polygon.Length + 1) / 2); a < polygon.Length; a++)
            {
                // Slot a mirrors slot 24−a about the centre line. For example, slot 13 mirrors
                // slot 11 and slot 24 mirrors slot 0, which closes the outline symmetrically.
                polygon[a] = new TPointF(area.Left + area.Right - (polygon[polygon.Length -1-a].X), polygon[polygon.Length - 1 - a].Y);
            }
            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, polygon, true, renderMode);
                }
            }

            TUIRectangle ret = new TUIRectangle(area.X + area.Width/4, area.Y + area.Height/8, area.Width/2, area.Height/2);
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }

        internal TUIRectangle FindLink()
        {
            // The vertices are fixed fractions on a 58×44 grid of the area. The text box is placed
            // at fixed fractions as well, and no adjust option is read.
            TPointF[] polygon = new TPointF[11];

            //Top
            polygon[0] = new TPointF(area.Left, area.Top + area.Height * 8 / 44);
            polygon[1] = new TPointF(area.Left + area.Width * 22.8 / 58, area.Top + area.Height * 0 / 44);
            polygon[2] = new TPointF(area.Left + area.Width * 34.5 / 58, area.Top + area.Height * 12.2 / 44);
            polygon[3] = new TPointF(area.Left + area.Width * 29.8 / 58, area.Top + area.Height * 13.9 / 44);
            polygon[4] = new TPointF(area.Left + area.Width * 44.5 / 58, area.Top + area.Height * 24.4 / 44);

            //Bottom
            polygon[5] = new TPointF(area.Left + area.Width * 39.6 / 58, area.Top + area.Height * 26.1 / 44);
            polygon[6] = new TPointF(area.Right, area.Bottom);
			polygon[7] = new TPointF(area.Left + area.Width * 26.9 / 58, area.Top + area.Height * 30.2 / 44);
			polygon[8] = new TPointF(area.Left + area.Width * 32.6 / 58, area.Top + area.Height * 28.2 / 44);
			polygon[9] = new TPointF(area.Left + area.Width * 13.5 / 58, area.Top + area.Height * 19.6 / 44);
			polygon[10] = new TPointF(area.Left + area.Width * 20.3 / 58, area.Top + area.Height * 17 / 44);

            TryDestruct(ref polygon, area, shape);

			using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}

            TUIRectangle ret = new TUIRectangle(area.X + area.Width * 13 / 32.0, area.Y + area.Height / 2.96, area.Width * 0.245, area.Height / 3.2);
			IgnoreResponse(ref ret, area, shape);
			return ret;
        }


		/// <summary>
		/// Rotates each vertex by angle a around (midX, midY) and writes the result into
		/// rotatedVertices, which must be at least as long as vertices. ratio and ratio2 stretch
		/// the rotation so it follows the area's aspect. Example: with ratio H/W and ratio2 W/H,
		/// the top-centre point rotated by π/2 lands on the right-edge centre.
		/// </summary>
		private static void HomeIs(TPointF[] vertices, ref TPointF[] rotatedVertices, double midX, double midY, double a, double ratio, double ratio2)
		{
			double sinA = Math.Sin(a);
			double cosA = Math.Cos(a);
			for (int i = 0; i < vertices.Length; i++)
			{
				rotatedVertices[i].X = midX + (vertices[i].X - midX) * cosA - (vertices[i].Y - midY) * sinA * ratio2;
				rotatedVertices[i].Y = midY + (vertices[i].X - midX) * sinA * ratio + (vertices[i].Y - midY) * cosA;
			}
		}


		internal TUIRectangle CompileScript()
		{
			// The default 5400 gives adjustment 0.25. The disc takes the middle half of the area,
			// and each triangle reaches from the outer edge down to 4/5 of the gap above the disc.
			double adjustment = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;

			double width1 = (0.5 - adjustment) * area.Width;
			double height1 = (0.5 - adjustment) * area.Height;
			double width2 = adjustment * area.Width;
			double height2 = adjustment * area.Height;

            TPointF[] circle = SharpenData.AcquireToken(area.X + width2, area.Y + height2, width1, height1);
            TPointF[] arrowVertices = new TPointF[3];
			arrowVertices[0] = new TPointF(area.Left + area.Width/2, area.Top );
			arrowVertices[1] = new TPointF(area.Left + area.Width/2 - width1/4, area.Top + height2*4/5);
			arrowVertices[2] = new TPointF(area.Left + area.Width/2 + width1/4, area.Top + height2*4/5);
			using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.DeleteList(shadow, fill, circle, true, renderMode);
					forbidden.GetCommit(shadow, fill, arrowVertices, renderMode);

                    TPointF[] rotatedVertices = new TPointF[3];

                    double rd;
                    double rd2;
                    // The ratios fall back to 0 for a zero-size side, avoiding a division by zero
                    // in HomeIs.
                    if (area.Width > 0) rd = area.Height / area.Width; else rd = 0.0d;
                    if (area.Height > 0) rd2 = area.Width / area.Height; else rd2 = 0.0d;

                    // The unrotated triangle has already been drawn, so steps 1 to 7 add the other
                    // seven at 45° intervals around the centre.
                    for (int i = 1; i < 8; i++)
					{
						double a = (i) * Math.PI/4;
						HomeIs(arrowVertices, ref rotatedVertices, area.Left + area.Width/2, area.Top + area.Height/2, a, rd, rd2);
						forbidden.GetCommit(shadow, fill, rotatedVertices, renderMode);
					}
				}
			}
			return new TUIRectangle(area.X + width2 + width1/3, area.Y + height2 + height1/3, area.Width - 2*width2 - 2 * width1 / 3, area.Height - 2*height2 - 2 * height1 / 3);
		}


		internal TUIRectangle OnBeginClose()
		{
			// f defaults to 0.5, and width2 is the width of the inner curve. Points 0 to 6 trace
			// the outer curve using the full width.
			double f = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800)/21600.0;
			double width2 = (1-f)* area.Width;

			double width1 = area.Width;
			double height1 = area.Height/2;
			TPointF[] polygon;
			polygon = new TPointF[13];
			polygon[0] = new TPointF(area.Left + width1, area.Bottom);
			SharpenData.Unprotect(polygon, 1, width1, height1, 3);
			SharpenData.Unprotect(polygon, 4, width1, height1, 0);
			SharpenData.Unprotect(polygon, 7, width2, height1, 1);
			SharpenData.Unprotect(polygon, 10, width2, height1, 2);

			// Points 7–12 are reflected about the x of point 6, so the inner curve bulges the same
			// way as the outer one. Together they make a crescent.
			double middle = polygon[6].X;
			for (int i = 7; i < polygon.Length; i++)
			{
				polygon[i].X = 2*middle - polygon[i].X;
			}

            TryDestruct(ref polygon, area, shape);

			using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.DeleteList(shadow, fill, polygon, true, renderMode);
				}
			}

            TUIRectangle ret = new TUIRectangle(area.X + width1/6, area.Y + area.Height/4, area.Width - width2  - width1 / 6, area.Height / 2);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

        internal TUIRectangle IsUnfixed()
		{
			double l = shape.FlipH ? area.Right : area.Left;
			double r = shape.FlipH ? area.Left : area.Right;
			double t = shape.FlipV ? area.Bottom : area.Top;
			double b = shape.FlipV ? area.Top : area.Bottom;


            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
                    TPointF[] isoLine = new TPointF[4];
                    TPointF[] fillOnly = fill == null ? null : new TPointF[7];

                    int wo;

                    // wo selects the quadrant from the flips: none gives 1, FlipV only gives 2,
                    // FlipH only gives 0, and both give 3. The start point is (l,t) for quadrants
                    // 1 and 3 and (r,b) for the others.
                    if (l <= r)
                    {
                        if (b > t)
                        {
                            wo = 1;
                        }
                        else
                        {
                            wo = 2;
                        }
                    }
                    else
                    {
                        if (b > t)
                        {
                            wo = 0;
                        }
                        else
                        {
                            wo = 3;
                        }
                    }

                    if (wo == 1 || wo == 3)
                    {
                        isoLine[0] = new TPointF(l, t);
				    }
				    else
				    {
					    isoLine[0] = new TPointF(r, b);
				    }

                    SharpenData.Unprotect(isoLine, 1, area.Width, area.Height, wo);

                    if (fillOnly != null)
                    {
                        for (int i = 0; i < isoLine.Length; i++)
                        {
                            fillOnly[i] = isoLine[i];
                        }

                        // For the fill, the arc is closed back through the corner (l,b), repeated
                        // three times to fill a seven-point path. This makes a filled wedge, while
                        // the outline below draws only the open arc.
                        fillOnly[isoLine.Length] = new TPointF(l, b);
                        fillOnly[isoLine.Length + 1] = new TPointF(l, b);
                        fillOnly[isoLine.Length + 2] = new TPointF(l, b);

                        forbidden.TestElement(null, fill, new TPointF[][] { fillOnly }, new bool[] { true }, renderMode);
                    }

					if (shadow != null)
					{
						forbidden.TestElement(shadow, null, new TPointF[][] { isoLine }, new bool[] { false }, renderMode);
						PolygonData.TryMasterJoin(forbidden, shadow, r, t, r, b, r, t, l, t, renderMode);
					}
				}
			}
			return area;
		}

        internal TUIRectangle ToSteps()
        {
            // This uses the same 3424/10800 default as CreateResponse, but cuts from half the
            // shorter side and walks from the top-right corner leftwards with different corner
            // codes. The text inset is two thirds of width1.
            double adjustment = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            double l = Math.Min(area.Width, area.Height);

            double width1 = l/2* adjustment;

            TPointF[] polygon = new TPointF[5 * 5];
            polygon[0] = new TPointF(area.Right - width1, area.Y);
            SharpenData.ShowErrorBox(polygon, 1, width1, 2, -(area.Width - 2 * width1), 0);
            SharpenData.ShowErrorBox(polygon, 7, width1, 1, 0, area.Height - 2 * width1);
            SharpenData.ShowErrorBox(polygon, 13, width1, 0, area.Width - 2 * width1, 0);
            SharpenData.ShowErrorBox(polygon, 19, width1, 3, 0, -(area.Height - 2 * width1));

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, polygon, true, renderMode);
                }
            }

            return new TUIRectangle(area.X + width1 * 2 / 3, area.Y + width1 * 2 / 3, area.Width - 2 * width1 * 2 / 3, area.Height - 2 * width1 * 2 / 3);
        }
		#endregion Drawing other autoshapes

		#region Flowchart

		/// <summary>
		/// Adds the three points of a callout pointer that starts in the top or bottom side.
		/// </summary>
		/// <param name="selection"></param>
		/// <param name="area"></param>
		/// <param name="by"></param>
		/// <param name="init"></param>
		/// <param name="above"></param>
        internal static void CreateIndex(List<TPointF> selection, TUIRectangle area, double by, double init, bool above)
		{
			// The pointer base covers 1/6–5/12 of the side when the tip is in the left half and
			// 7/12–5/6 when it is in the right half. Example: width 120 and by 90 give l=X+70 and
			// r=X+100. The ends are swapped on the bottom side so the points follow the polygon's
			// travel direction.
			double l = by > area.Width/2 ? area.X  + area.Width * 7/12.0 : area.X + area.Width/6.0;
			double r = by > area.Width/2 ? area.X + area.Width * 5/6.0 : area.X + area.Width*5/12.0;

			if (!above)
			{
				double tmp = l;
				l = r;
				r = tmp;
			}

			double h = above ? area.Y : area.Bottom;

			SharpenData.ReadBuffer(selection, l, h);
			SharpenData.ReadBuffer(selection, area.X + by, area.Y + init);
			SharpenData.ReadBuffer(selection, r, h);

		}

        internal static void TestMonthShift(List<TPointF> monthOnePoints, TUIRectangle rect, double x, double y, bool rightT)
        {
            // This is the side version of CreateIndex. The base covers 1/6–5/12 or 7/12–5/6 of the
            // height depending on which half the tip is in, and the ends are swapped on the left
            // side to keep the travel direction.
            double t = y > rect.Height / 2 ? rect.Y + rect.Height * 7 / 12.0 : rect.Y + rect.Height / 6.0;
            double b = y > rect.Height / 2 ? rect.Y + rect.Height * 5 / 6.0 : rect.Y + rect.Height * 5 / 12.0;

            if (!rightT)
            {
                double tmp = t;
                t = b;
                b = tmp;
            }

            double r = rightT ? rect.Right : rect.X;

            SharpenData.ReadBuffer(monthOnePoints, r, t);
            SharpenData.ReadBuffer(monthOnePoints, rect.X + x, rect.Y + y);
            SharpenData.ReadBuffer(monthOnePoints, r, b);

        }


		/// <summary>
		/// Classifies the tip point relative to the area. A tip inside the area gives GetField,
		/// meaning no pointer. Otherwise the diagonals through the centre pick the side. Example:
		/// for a 100×50 area (ratio 2), the tip (150,25) gives DaysName (right), and the tip
		/// (50,−30) gives OnNext (top). With zero height, the sign of cutSizeY decides between
		/// OnNext and ImageDesc.
		/// </summary>
		internal static StreamAccess GetBaseMethod(TUIRectangle area, double cutSizeX, double cutSizeY)
		{
			if (area.Height == 0)
			{
				if (cutSizeY < 0)
				{
					return StreamAccess.OnNext;
				}
				else
				{
					return StreamAccess.ImageDesc;
				}
			}
			
			double ratio = area.Width/area.Height;

			if (cutSizeX >= 0 && cutSizeX <= area.Width && cutSizeY >= 0 && cutSizeY <= area.Height) return StreamAccess.GetField;
			cutSizeX -= area.Width /2;
			cutSizeY -= area.Height /2;

			if (cutSizeX >= -cutSizeY * ratio)
			{
				if (cutSizeX >= cutSizeY * ratio)
				{
					return StreamAccess.DaysName;
				}
				else
				{
					return StreamAccess.ImageDesc;
				}
			}
			else
			{
				if (cutSizeX >= cutSizeY * ratio)
				{
					return StreamAccess.OnNext;
				}
				else
				{
					return StreamAccess.ScrollViewport;
				}
			}
		}

        internal TUIRectangle VisitSpan(bool hasBezier)
		{
			// The defaults put the tip near the left and below the shape: 1350/21600 of the width
			// and 25920/21600 = 1.2 of the height. On a 100×50 area that is (6.25, 60), which
			// GetBaseMethod classifies as ImageDesc, a pointer on the bottom side.
			long adjustment = 1350;
			long adjustment2 = 25920;
			double cutSizeX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width / 21600;
			double cutSizeY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjustment2) * area.Height / 21600;
			if (shape.FlipH) cutSizeX = area.Width - cutSizeX;
			if (shape.FlipV) cutSizeY = area.Height - cutSizeY;

			double curveArea = 0;

            if (hasBezier)
            {
                // This ratio equals 3424/10800, the corner default used by CreateResponse, so the
                // rounded corners match that shape's.
                double curveRatio = 0.31703703703703706;
                curveArea = Math.Min(area.Width, area.Height) / 2 * curveRatio;
            }

            StreamAccess sa = GetBaseMethod(area, cutSizeX, cutSizeY);
            List<TPointF> quad = new List<TPointF>();
			quad.Add(new TPointF(area.X + curveArea, area.Y));

			// Each possible pointer is inserted after the corner that precedes its side, in the
			// same order as the outline is walked. Only the one side chosen by GetBaseMethod gets
			// pointer points.
			if (sa == StreamAccess.OnNext) CreateIndex(quad, area, cutSizeX, cutSizeY, true);
			SharpenData.ParseXml(quad, area.Right, area.Y, curveArea, 1);

			if (sa == StreamAccess.DaysName) TestMonthShift(quad, area, cutSizeX, cutSizeY, true);
			SharpenData.ParseXml(quad, area.Right, area.Bottom, curveArea, 2);

			if (sa == StreamAccess.ImageDesc) CreateIndex(quad, area, cutSizeX, cutSizeY, false);
			SharpenData.ParseXml(quad, area.Left, area.Bottom, curveArea, 3);

			if (sa == StreamAccess.ScrollViewport) TestMonthShift(quad, area, cutSizeX, cutSizeY, false);
			SharpenData.ParseXml(quad, area.X, area.Y, curveArea, 0);


            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					TPointF[] polygon = quad.ToArray();

					forbidden.DeleteList(shadow, fill, polygon, true, renderMode);
				}
			}

			return new TUIRectangle(area.X + curveArea/3, area.Y + curveArea/3, area.Width - 2*curveArea/3, area.Height - 2*curveArea/3);
		}


		internal TUIRectangle CanProcess(bool adjust2)
		{
			// Without adjust2, the head starts 16200/21600 = 3/4 across. With adjust2, the 5400
			// default is measured from the other end and the arrow is mirrored. Example: on a
			// 200×100 area, cutSizeL is 150 and height is 25, so the shaft is 50 tall.
			long adjustment = 16200;
			if (adjust2) adjustment = 5400;
			double cutSizeL = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width/21600;
			double height = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * area.Height/21600;
			double d = 0;
			if (adjust2)
			{
				d = 1;
				cutSizeL = area.Width - cutSizeL;
			}

            TPointF[] q = new TPointF[7];
            LoadXshd(ref q, 0, 1, area, cutSizeL, height, adjust2 ^ shape.FlipH);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, q, renderMode);
				}
			}

            // extra widens the text box into the head where it is still taller than the shaft.
            // Example: with w 50 and height 25 on a 100-high area, extra is 25×50/50=25, giving a
            // text box (Left, Top+25, 175, 50).
            double extra = 0;
            double w = area.Width - cutSizeL;
            if (area.Height > 0)  extra = height*w/(area.Height/2);
            TUIRectangle ret = new TUIRectangle(area.Left + d * (w -extra), area.Top + height, cutSizeL + extra, area.Height - height*2);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

        /// <summary>
        /// Writes a seven-point horizontal arrow: tail top, head base top, head top corner, tip,
        /// head bottom corner, head base bottom and tail bottom. Indices step by inc from startAt,
        /// so inc −1 writes backwards. right mirrors the arrow to point left.
        /// </summary>
        internal static void LoadXshd(ref TPointF[] polygon, int startAt, int inc, TUIRectangle area, double cutSizeL, double height, bool right)
        {
            double l = right ? area.Right : area.Left;
            double r = right ? area.Left : area.Right;
            double t = area.Top;
            double b = area.Bottom;

            if (right) cutSizeL = -cutSizeL;

            // Only the first slot is guarded. This lets callers start at index Length with inc −1,
            // where the first point is skipped and the last is written into a slot shared with a
            // previous arrow.
            if (startAt < polygon.Length) polygon[startAt] = new TPointF(l, t + height);
            polygon[startAt + inc] = new TPointF(l + cutSizeL, t + height);
            polygon[startAt + 2 * inc] = new TPointF(l + cutSizeL, t);
            polygon[startAt + 3 * inc] = new TPointF(r, t + area.Height / 2);
            polygon[startAt + 4 * inc] = new TPointF(l + cutSizeL, b);
            polygon[startAt + 5 * inc] = new TPointF(l + cutSizeL, b - height);
            polygon[startAt + 6 * inc] = new TPointF(l, b - height);
        }

        internal TUIRectangle TryGetEntry(bool back)
		{
			// This is the vertical version of CanProcess. adjust2Value sets the shaft inset across
			// the width, and adjustValue sets the head position down the height. back measures the
			// head from the other end and points the arrow the other way.
			long adjustment = 16200;
			if (back) adjustment = 5400;
			double cutSizeLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * area.Width/21600;
			double cutSizeRight = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Height/21600;
			double d = 0;
			if (back)
			{
				d = 1;
				cutSizeRight = area.Height - cutSizeRight;
			}

            TPointF[] q = new TPointF[7];
            BasicDefault(ref q, 0, 1, area, cutSizeLeft, cutSizeRight, back ^ shape.FlipV);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, q, renderMode);
                }
            }

            double extra = 0;
            double w = area.Height - cutSizeRight;
            if (area.Width > 0) extra = cutSizeLeft * w / (area.Width / 2);
            TUIRectangle ret = new TUIRectangle(area.Left + cutSizeLeft, area.Top + d * (w - extra), area.Width - cutSizeLeft * 2, cutSizeRight + extra);
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }

        /// <summary>
        /// This is the vertical counterpart of LoadXshd. It writes seven points from startAt in
        /// steps of inc, with the tip at mid-width on the far edge. bottom flips the arrow so it
        /// points up.
        /// </summary>
        internal static void BasicDefault(ref TPointF[] polygon, int startAt, int inc, TUIRectangle area, double cutSizeL, double height, bool bottom)
        {
            double l = area.Left;
            double r = area.Right;
            double t = bottom ? area.Bottom : area.Top;
            double b = bottom ? area.Top : area.Bottom;

            if (bottom) height = -height;

            if (startAt < polygon.Length) polygon[startAt] = new TPointF(l + cutSizeL, t);
            polygon[startAt + inc] = new TPointF(l + cutSizeL, t + height);
            polygon[startAt + 2 * inc] = new TPointF(l, t + height);
            polygon[startAt + 3 * inc] = new TPointF(l + area.Width / 2, b);
            polygon[startAt + 4 * inc] = new TPointF(r, t + height);
            polygon[startAt + 5 * inc] = new TPointF(r - cutSizeL, t + height);
            polygon[startAt + 6 * inc] = new TPointF(r - cutSizeL, t);
        }

        internal TUIRectangle LayerPush()
		{
			long adjustment = 5400;
			double cutSizeL = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width/21600;
			double height = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * area.Height/21600;
			double w = cutSizeL;
			cutSizeL = area.Width/2 - cutSizeL;

            TPointF[] polygon = new TPointF[12];
            TUIRectangle area2 = new TUIRectangle(area.X + area.Width / 2, area.Y, area.Width / 2, area.Height);
            // The two arrows share one 12-slot array. The first writes slots 0–6 on the right
            // half. The second starts at 12 going backwards, so slot 12 is skipped and its last
            // point overwrites slot 6 with the same centre point.
            LoadXshd(ref polygon, 0, 1, area2, cutSizeL, height, false);
            area2.X = area.X;
            LoadXshd(ref polygon, 12, -1, area2, cutSizeL, height, true);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}


            double extra = 0;
            // w is the original head offset before cutSizeL is turned into the shaft length of
            // each half. It feeds the same widening as CanProcess, here applied to both heads.
            if (area.Height > 0) extra = height*w/(area.Height/2);
			return new TUIRectangle(area.Left + (w - extra), area.Top + height, 2 * cutSizeL + 2 * extra, area.Height - height*2);
		}


		internal TUIRectangle WaitForCopy()
		{
			long adjustment = 5400;
			double cutSizeL = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * area.Width/21600;
			double height = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjustment) * area.Height/21600;
			// d keeps the adjust height, and height becomes the shaft length for each half. The
			// same shared-slot layout as LayerPush then builds an arrow pointing both up and down.
			double d = height;
			height = area.Height/2 - height;

            TPointF[] polygon = new TPointF[12];
            TUIRectangle area2 = new TUIRectangle(area.X , area.Y + area.Height / 2, area.Width, area.Height / 2);
            BasicDefault(ref polygon, 0, 1, area2, cutSizeL, height, false);
            area2.Y = area.Y;
            BasicDefault(ref polygon, 12, -1, area2, cutSizeL, height, true);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}

            double extra = 0;
            if (area.Width > 0) extra = cutSizeL * d / (area.Width / 2);
            TUIRectangle ret = new TUIRectangle(area.Left + cutSizeL, area.Top + (d - extra), area.Width - 2 * cutSizeL, 2 * height + 2 * extra);
			return ret;
		}

		internal TUIRectangle GetStreamEvent()
		{
			double adjustment = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
			double cutSizeL = adjustment * area.Width / 21600;
			double cutSizeU = adjustment * area.Height / 21600;

			double adjustment2 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
			double cutSizeR = adjustment2 * area.Width / 21600;
			double cutSizeD = adjustment2 * area.Height / 21600;

			double adjustment3 = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
			double cutSizeB = adjustment3 * area.Height / 21600;
			double cutSizeU2 = adjustment3 * area.Width / 21600;

			double newWidth1 = area.Width - 2 * cutSizeR;
			double newHeight1 = area.Height - 2 * cutSizeD;

			double vlintv = area.Height/2 - cutSizeB;
			double hlinth = area.Width/2 - cutSizeU2;

            // The 24 slots hold four arrows that share their joining points. Slots 0–6 hold the
            // top arrow, slots 6–12 the right arrow, slots 18 down to 12 the bottom arrow, and
            // slots 23 down to 18 the left arrow, whose first point is skipped by the guard in
            // LoadXshd.
            TPointF[] polygon = new TPointF[12 * 2];
            TUIRectangle area2 = TUIRectangle.FromLTRB(area.X + cutSizeL, area.Y, area.Right - cutSizeL, (area.Top + area.Bottom - newHeight1) / 2);
            BasicDefault(ref polygon, 0, 1, area2, cutSizeR - cutSizeL, vlintv - newHeight1 / 2, true);
            TUIRectangle area3 = TUIRectangle.FromLTRB((area.Left + area.Right + newWidth1) / 2, area.Y + cutSizeU, area.Right, area.Bottom - cutSizeU);
            LoadXshd(ref polygon, 6, 1, area3, hlinth - newWidth1 / 2, cutSizeD - cutSizeU, false);
            area2.Y += (area.Height + newHeight1) / 2;
            BasicDefault(ref polygon, 18, -1, area2, cutSizeR - cutSizeL, vlintv - newHeight1 / 2, false);
            area3.X -= (area.Width + newWidth1) / 2;
            LoadXshd(ref polygon, 24, -1, area3, hlinth - newWidth1 / 2, cutSizeD - cutSizeU, true);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}
            double extra = 0;
            if (area.Height > 0) extra = ((cutSizeL - cutSizeL) * hlinth)/(area.Height/2);
            return new TUIRectangle(area.Left + (hlinth -extra), area.Top + cutSizeD, 2 * hlinth + 2 * extra, area.Height - cutSizeD * 2);
        }

        internal TUIRectangle EditAndSet()
		{
			long adjustment = 16200;
			double cutSizeLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width/21600;
			double cutSizeRight = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * area.Height/21600;

            TPointF[] polygon = new TPointF[8];
            LoadXshd(ref polygon, 0, 1, area, cutSizeLeft, cutSizeRight, shape.FlipH);

            double d = area.Width - cutSizeLeft;

            double left = shape.FlipH ? area.Right : area.Left;
            // The notch depth follows the head's slope at the shaft edge: (H − 2×shaft inset) ×
            // head length ÷ H. Example: a 200×100 area with head length 50 and inset 25 gives
            // 50×50/100=25. A zero height gives no notch.
            double cutSizeLeft2 = (area.Height - 2 * cutSizeRight)*d;
            if (area.Height > 0) cutSizeLeft2 = cutSizeLeft2 / area.Height;
            else cutSizeLeft2 = 0;

			double f = shape.FlipH ? -cutSizeLeft2 : cutSizeLeft2;
            polygon[7] = new TPointF(left + f, (area.Top + area.Bottom) / 2);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}

            double extra = 0;
            if (area.Height > 0) extra = cutSizeRight * d / (area.Height / 2);
            TUIRectangle ret = new TUIRectangle(area.Left + cutSizeLeft2, area.Top + cutSizeRight, cutSizeLeft + extra -cutSizeLeft2, area.Height - cutSizeRight*2);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle TestBinary()
		{
			long adjustment = 16200;
			double cutSizeLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width/21600;
			double cutSizeRight = shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * area.Height/21600;

			TPointF[] outside = new TPointF[7];
			// The two bars take the left 5/32 of the width, and the arrow body starts after them.
			// The bars are filled and outlined as rectangles at 0–1/32 and 1/16–1/8 of the width,
			// spanning the shaft height.
			double buttonWidth = area.Width * 5 / 32;
            TUIRectangle inOut = new TUIRectangle(area.Left + buttonWidth, area.Top, area.Width - buttonWidth, area.Height);
            LoadXshd(ref outside, 0, 1, inOut, cutSizeLeft - buttonWidth, cutSizeRight, false);

			TUIRectangle TPlus = new TUIRectangle(area.Left, area.Top + cutSizeRight, area.Width/32, area.Height - 2* cutSizeRight);
            TUIRectangle tMinus = new TUIRectangle(area.Left + area.Width/16, area.Top + cutSizeRight, area.Width/16, area.Height - 2 * cutSizeRight);

            TryDestruct(ref outside, area, shape);
            IgnoreResponse(ref TPlus, area, shape);
            IgnoreResponse(ref tMinus, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, outside, renderMode);
                    forbidden.MakeJoinText(fill, TPlus);
                    forbidden.OnDrop(shadow, TPlus.Left, TPlus.Top, TPlus.Width, TPlus.Height);
                    forbidden.MakeJoinText(fill, tMinus);
                    forbidden.OnDrop(shadow, tMinus.Left, tMinus.Top, tMinus.Width, tMinus.Height);
                }
            }

            double extra = 0;
            if (area.Height > 0)
            {
                double d = area.Width - cutSizeLeft;
                extra = cutSizeRight * d / (area.Height / 2);
            }

            TUIRectangle ret = new TUIRectangle(area.Left + buttonWidth, area.Top + cutSizeRight, cutSizeLeft + extra - buttonWidth, area.Height - cutSizeRight * 2);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

        internal TUIRectangle SelectOverload()
		{
			long adjustment = 16200;
			double cutSizeLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width/21600;

			TPointF[] outside = new TPointF[5];
			outside[0] = new TPointF(area.Left, area.Top);
			outside[1] = new TPointF(area.Left + cutSizeLeft, area.Top);
			outside[2] = new TPointF(area.Right, area.Top + area.Height/2);
			outside[3] = new TPointF(area.Left + cutSizeLeft, area.Bottom);
			outside[4] = new TPointF(area.Left, area.Bottom);

            TryDestruct(ref outside, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, outside, renderMode);
				}
			}

			// The text box drops half of the head length from the right. Example: width 200 with
			// the head starting at 150 leaves a text width of 175.
			double d = area.Width - cutSizeLeft;
            TUIRectangle ret = new TUIRectangle(area.Left, area.Top, area.Width - d / 2, area.Height);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle ToColor()
		{
			long adjustment = 16200;
			double cutSizeLeft = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustment) * area.Width/21600;

			// There are six points. The fifth is the inner notch, placed as far in from the right
			// as the head start is from the left, which gives a chevron.
			TPointF[] polygon = new TPointF[2 * 1 + 1 + 3];
			polygon[0] = new TPointF(area.Left, area.Top);
			polygon[1] = new TPointF(area.Left + cutSizeLeft, area.Top);
			polygon[2] = new TPointF(area.Right, area.Top + area.Height/2);
			polygon[3] = new TPointF(area.Left + cutSizeLeft, area.Bottom);
			polygon[4] = new TPointF(area.Left, area.Bottom);
			polygon[5] = new TPointF(area.Right - cutSizeLeft, area.Top + area.Height/2);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}

			double d = area.Width - cutSizeLeft;
            TUIRectangle ret = new TUIRectangle(area.Left, area.Top, area.Width - d / 2, area.Height);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

		internal TUIRectangle WriteArray(int v, int defaultValue)
		{
			// cutSize is the inner-radius adjust as a fraction; the inner points sit at (0.5 −
			// cutSize) of the size from the centre.
			double cutSize = shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue)/21600.0;

            double l = area.Left + area.Width / 2;
            double h = area.Top + area.Height / 2;
            double r = area.Width / 2;
            double v1 = area.Height / 2;
            double width1 = (0.5 - cutSize) * area.Width;
            double height1 = (0.5 - cutSize) * area.Height;

			// There are v×8 vertices, alternating outer and inner, over 4v steps. Example: v=1
			// gives four outer and four inner points, and v=2 gives sixteen points. Each inner
			// point is half a step further round than the outer point before it.
			TPointF[] polygon = new TPointF[v * 8];
			double angle;
			for (int a = 0; a < v * 4; a ++)
			{
				angle = Math.PI/2 / v * a;
                polygon[a * 2] = new TPointF(l + r * Math.Cos(angle), h + v1 * Math.Sin(angle));
				angle += Math.PI / 4 / v;
                polygon[a * 2 + 1] = new TPointF(l + width1* Math.Cos(angle), h + height1 * Math.Sin(angle));
			}

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}

            // The text box fraction grows with cutSize. For cutSize 0.25 it is 1/6+1/6=1/3, which
            // leaves the middle third.
            double f = 1.0/6.0 + (2 * cutSize) /3;
            return new TUIRectangle(area.X + area.Width * f, area.Y + area.Height * f, area.Width * (1 - 2 * f), area.Height * (1 - 2 * f));
        }

		internal TUIRectangle OnClearToolBar()
		{
			double w = area.Width;
			double h = area.Height;

			TPointF[] polygon = new TPointF[2 * 4 + 2];

            double midx = area.Left + w / 2;

			// There are ten fixed points, outer and inner alternating, on 13ths, 31sts, 8ths and
			// 17ths of the area. The text box is placed by fixed fractions.
			polygon[0] = new TPointF(midx, area.Top);
			polygon[1] = new TPointF(area.Right - w*5/13, area.Top + h*3/8);
			polygon[2] = new TPointF(area.Right , area.Top + h*3/8);
			polygon[3] = new TPointF(area.Left + w*9/13, area.Top + h*5/8);
			polygon[4] = new TPointF(area.Left + w*25/31, area.Bottom);
			polygon[5] = new TPointF(midx, area.Top + h*14/17);
			polygon[6] = new TPointF(area.Left + w*6/31, area.Bottom);
			polygon[7] = new TPointF(area.Left + w*4/13, area.Top + h*5/8);
			polygon[8] = new TPointF(area.Left, area.Top + h*3/8);
			polygon[9] = new TPointF(area.Left + w*5/13, area.Top + h*3/8);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }

            double red = 4.0/13.0;
            double rvd = 3.0/8.0;
            return new TUIRectangle(area.X + area.Width* red, area.Y + area.Height * rvd, area.Width * (1 - 2* red ), area.Height * 0.4);
        }

		internal TUIRectangle RotateImage()
		{
			TPointF[] polygon = new TPointF[12*2];
			// The points are placed on a 44×38 grid scaled to the area. The text box is taken from
			// four of the vertices after TryDestruct, so it follows any change TryDestruct made.
			double w = area.Width / 44.0;
			double h = area.Height / 38.0;

			double l = area.X;
			double t = area.Y;

			polygon[0] = new TPointF(l + 0.9 * w, t + 4 * h);
			polygon[1] = new TPointF(l + 15 * w, t + 11 * h);
			polygon[2] = new TPointF(l + 17 * w, t + 4 * h);
			polygon[3] = new TPointF(l + 22 * w, t + 10 * h);
			polygon[4] = new TPointF(l + 29.5 * w, t + 0 * h);
			polygon[5] = new TPointF(l + 28.9 * w, t + 9.4 * h);
			polygon[6] = new TPointF(l + 37.5 * w, t + 7.8 * h);
			polygon[7] = new TPointF(l + 34 * w, t + 12.9 * h);
			polygon[8] = new TPointF(l + 43 * w, t + 14.2 * h);
			polygon[9] = new TPointF(l + 36 * w, t + 18.5 * h);
			polygon[10] = new TPointF(l + 44 * w, t + 23.2 * h);
			polygon[11] = new TPointF(l + 34.4 * w, t + 22.6 * h);

			polygon[12] = new TPointF(l + 37 * w, t + 31.8 * h);
			polygon[13] = new TPointF(l + 28.5 * w, t + 25.4 * h);
			polygon[14] = new TPointF(l + 27 * w, t + 34.5 * h);
			polygon[15] = new TPointF(l + 21.4 * w, t + 26.2 * h);
			polygon[16] = new TPointF(l + 17.2 * w, t + 38 * h);
			polygon[17] = new TPointF(l + 15.8 * w, t + 27.5 * h);
			polygon[18] = new TPointF(l + 9.6 * w, t + 31 * h);
			polygon[19] = new TPointF(l + 11.5 * w, t + 24.5 * h);
			polygon[20] = new TPointF(l + 0.2 * w, t + 25.5 * h);
			polygon[21] = new TPointF(l + 7.5 * w, t + 20.5 * h);
			polygon[22] = new TPointF(l + 0 * w, t + 15 * h);
			polygon[23] = new TPointF(l + 9.4 * w, t + 13.4 * h);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}
			return TUIRectangle.FromLTRB(polygon[23].X, polygon[1].Y, polygon[7].X, polygon[19].Y);
		}

		internal TUIRectangle DropsDatabase()
		{
			TPointF[] polygon = new TPointF[2 * 14];
			double w = area.Width / 44.0;
			double h = area.Height / 38.0;

			double l = area.X;
			double t = area.Y;

			polygon[0] = new TPointF(l + 0 * w, t + 22.5 * h);
			polygon[1] = new TPointF(l + 8 * w, t + 20.2 * h);
			polygon[2] = new TPointF(l + 2.4 * w, t + 14.4 * h);
			polygon[3] = new TPointF(l + 11 * w, t + 13.8 * h);
			polygon[4] = new TPointF(l + 9.1 * w, t + 6.2 * h);
			polygon[5] = new TPointF(l + 17.3 * w, t + 11.2 * h);
			polygon[6] = new TPointF(l + 19.8 * w, t + 3.2 * h);
			polygon[7] = new TPointF(l + 23.4 * w, t + 7.5 * h);
			polygon[8] = new TPointF(l + 30 * w, t + 0 * h);
			polygon[9] = new TPointF(l + 29.7 * w, t + 10 * h);
			polygon[10] = new TPointF(l + 36.6 * w, t + 5.5 * h);
			polygon[11] = new TPointF(l + 33.5 * w, t + 11.4 * h);

            polygon[12] = new TPointF(l + 44 * w, t + 11.6 * h);
            polygon[13] = new TPointF(l + 34.5 * w, t + 16.4 * h);
            polygon[14] = new TPointF(l + 37.2 * w, t + 19.8 * h);
			polygon[15] = new TPointF(l + 33.5 * w, t + 21.5 * h);
			polygon[16] = new TPointF(l + 38.5 * w, t + 27.5 * h);
			polygon[17] = new TPointF(l + 29.9 * w, t + 25 * h);
			polygon[18] = new TPointF(l + 30.5 * w, t + 30.5 * h);
			polygon[19] = new TPointF(l + 24.9 * w, t + 28 * h);
			polygon[20] = new TPointF(l + 23.6 * w, t + 33 * h);
			polygon[21] = new TPointF(l + 20 * w, t + 30.5 * h);

			polygon[22] = new TPointF(l + 17.6 * w, t + 34.6 * h);
			polygon[23] = new TPointF(l + 15.2 * w, t + 31.8 * h);
			polygon[24] = new TPointF(l + 10 * w, t + 38 * h);
			polygon[25] = new TPointF(l + 9.8 * w, t + 32 * h);
			polygon[26] = new TPointF(l + 1.5 * w, t + 31.2 * h);
			polygon[27] = new TPointF(l + 6.6 * w, t + 27 * h);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.GetCommit(shadow, fill, polygon, renderMode);
                }
            }

			// As in RotateImage, the text rectangle is read back from transformed vertices, here
			// points 3, 5, 17 and 19.
			return TUIRectangle.FromLTRB(polygon[3].X, polygon[5].Y, polygon[17].X, polygon[19].Y);
		}

		internal TUIRectangle HasDefinedType()
		{
			
			// With cutSizeU equal to half the height, the vertical straight runs are zero. Each
			// end is therefore one curve across the whole height, and only the top and bottom have
			// straight runs.
			double cutSizeL = area.Width/8;
			double cutSizeU = area.Height/2;

			TPointF[] bot = new TPointF[5 * 4 + 5];
			bot[0] = new TPointF(area.X + cutSizeL, area.Y);
			SharpenData.ExecuteHooks(bot, 1, cutSizeL, cutSizeU, 1, area.Width - 2 * cutSizeL, 0);
			SharpenData.ExecuteHooks(bot, 7, cutSizeL, cutSizeU, 2, 0, area.Height - 2 * cutSizeU);
			SharpenData.ExecuteHooks(bot, 13, cutSizeL, cutSizeU, 3, -(area.Width - 2 * cutSizeL), 0);
			SharpenData.ExecuteHooks(bot, 19, cutSizeL, cutSizeU, 0, 0, -(area.Height - 2 * cutSizeU));
            

			using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, bot, true, renderMode);
                }
            }

			return new TUIRectangle(area.X + cutSizeL/3, area.Y + cutSizeU/3, area.Width - 2 * cutSizeL/3, area.Height - 2 * cutSizeU/3);
		}

		internal TUIRectangle NotEmpty()
		{
			TPointF[] polygon = new TPointF[4];
			polygon[0] = new TPointF(area.X, area.Y + area.Height/5.0);
			polygon[1] = new TPointF(area.Right, area.Y);
			polygon[2] = new TPointF(area.Right, area.Bottom);
			polygon[3] = new TPointF(area.Left, area.Bottom);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}
            TUIRectangle ret = new TUIRectangle(area.X, area.Y + area.Height / 5.0, area.Width, area.Height * (1 - 1.0 / 5));
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }

		internal TUIRectangle EndOfWord6()
		{
			TPointF[] polygon = new TPointF[5];
			polygon[0] = new TPointF(area.X, area.Y + area.Height/5.0);
			polygon[1] = new TPointF(area.Left + area.Width/5.0, area.Y);
			polygon[2] = new TPointF(area.Right, area.Top);
			polygon[3] = new TPointF(area.Right, area.Bottom);
			polygon[4] = new TPointF(area.Left, area.Bottom);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}

            TUIRectangle ret = new TUIRectangle(area.X, area.Y + area.Height / 5.0, area.Width, area.Height * (1 - 1.0 / 5));
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }


		internal TUIRectangle CreateThunk()
		{
            double halfWidth = area.Width / 2, halfHeight = area.Height / 2;
            TPointF[] expLightInfo = SharpenData.AcquireToken(area.X, area.Y, halfWidth, halfHeight);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);

					//Draws an X inside the ellipse.
					if (IsCorStepper(fill != null) && shadow != null)
					{
						// x and y are the insets of the points on the ellipse at 45°. Example:
						// halfWidth 50 gives x = 50 − 35.36 ≈ 14.64. The two lines join opposite
						// points through the centre, and are drawn only when IsCorStepper allows
						// and a pen exists.
						double x = halfWidth * Math.Cos(Math.PI/4);
						x = halfWidth - x;
						double y = halfHeight * Math.Sin(Math.PI/4);
						y = halfHeight - y;

						forbidden.ReadAttributes(shadow, area.Left+x, area.Top + y, area.Right - x, area.Bottom - y);
						forbidden.ReadAttributes(shadow, area.Right - x, area.Top + y, area.Left + x, area.Bottom - y);
					}
				}
			}
			return new TUIRectangle(area.X + halfWidth/3, area.Y + halfHeight/3, area.Width - 2 * halfWidth/3, area.Height - 2 * halfHeight / 3);
		}

		internal TUIRectangle SetRawValue()
		{
			double w = area.Width/2;
			double h = area.Height/2;
            TPointF[] expLightInfo = SharpenData.AcquireToken(area.X, area.Y, w, h);
            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, expLightInfo, true, renderMode);

                    //Draws an + inside the ellipse.
                    if (IsCorStepper(fill != null) && shadow != null)
                    {
                        forbidden.ReadAttributes(shadow, area.Left + w, area.Top, area.Left + w, area.Bottom);
                        forbidden.ReadAttributes(shadow, area.Left, area.Top + h, area.Right, area.Top + h);
                    }
                }
            }

            return new TUIRectangle(area.X + w / 3, area.Y + h / 3, area.Width - 2 * w / 3, area.Height - 2 * h / 3);
        }

		internal TUIRectangle Penalize()
		{
			TPointF[] polygon = new TPointF[4];
			polygon[0] = new TPointF(area.Left, area.Top);
			polygon[1] = new TPointF(area.Right, area.Bottom);
			polygon[2] = new TPointF(area.Left , area.Bottom);
			polygon[3] = new TPointF(area.Right , area.Top);

            TryDestruct(ref polygon, area, shape);

			using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}
			TUIRectangle ret = new TUIRectangle(area.X + area.Width /4 , area.Y + area.Height /4, area.Width /2 , area.Height /2);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle TryCatch()
		{
			TPointF[] polygon = new TPointF[4];
			double w = area.Width/2;
			double h = area.Height/2;
			polygon[0] = new TPointF(area.Left + w, area.Top);
			polygon[1] = new TPointF(area.Right, area.Top + h);
			polygon[2] = new TPointF(area.Left + w, area.Bottom);
			polygon[3] = new TPointF(area.Left , area.Top + h);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				
					//Line
					if (IsCorStepper(fill != null) && shadow != null)
					{
						forbidden.ReadAttributes(shadow, area.Left, area.Top + h, area.Right, area.Top + h);
					}
				}
			}

            TUIRectangle ret = new TUIRectangle(area.X + area.Width / 4, area.Y + area.Height / 4, area.Width / 2, area.Height / 2);
            IgnoreResponse(ref ret, area, shape);
            return ret;
        }

		internal TUIRectangle StartManually()
		{
			double r = area.Width * 0.5;

            GetMantissa(r, true);

			TUIRectangle ret = new TUIRectangle(area.Left + area.Width /( 3.65), area.Top, area.Width * (1.65 / 3.65), area.Height * 1.0/3.0);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle EqualityTests()
		{
			double w = area.Width/6;
			double h = area.Height/2;

			TPointF[] slash = new TPointF[5 * 4 + 5];
			slash[0] = new TPointF(area.X + w, area.Y);
			SharpenData.ExecuteHooks(slash, 1, w, h, 1, area.Width - w, 0);
			SharpenData.ExecuteHooks(slash, 7, w, h, 2, 0, area.Height - 2 * h);
			SharpenData.ExecuteHooks(slash, 13, w, h, 3, -(area.Width - w), 0);
			SharpenData.ExecuteHooks(slash, 19, w, h, 0, 0, -(area.Height - 2 * h));

			// Points 4–13 are mirrored about the x of point 3, so the right end curves inward
			// instead of outward.
			double x = slash[3].X;
			for (int i = 4; i < 14; i++)
			{
				slash[i].X = 2*x - slash[i].X;
			}

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.DeleteList(shadow, fill, slash, true, renderMode);
				}
			}
			return new TUIRectangle(area.X + w/3, area.Y + h/3, area.Width - 4 * w/3, area.Height - 2 * h / 3);
		}

		internal TUIRectangle FindAllUsers()
		{
			double w = area.Width/2;
			double h = area.Height/2;

			TPointF[] slash = new TPointF[19];
			// The start point is the top-left corner. After two curved segments down the right
			// side, the remaining slots repeat the bottom-left and top-left corners to fill the
			// path with straight edges.
			slash[0] = new TPointF(area.X, area.Y);
			SharpenData.ExecuteHooks(slash, 1, w, h, 1, area.Width - w, 0);
			SharpenData.ExecuteHooks(slash, 7, w, h, 2, 0, area.Height - 2 * h);
			slash[13] = slash[12];
			slash[14] = new TPointF(area.Left, area.Bottom);
			slash[15] = slash[14];
			slash[16] = slash[15];
			slash[17] = slash[0];
			slash[18] = slash[0];

            using (TUIBrush fill = Optimize())
            {
                using (TUIPen shadow = PassThruList())
                {
                    forbidden.DeleteList(shadow, fill, slash, true, renderMode);
                }
            }
            return new TUIRectangle(area.X, area.Y + h/3, area.Width - w/3, area.Height - 2*h / 3);
		}

		internal TUIRectangle ProviderTest()
		{
			double w = area.Width/6;
			double h = area.Height/2;
			double w2 = area.Width/6;

			// The left side is a straight point at mid-height and the right side is curved.
			// Repeated points fill the fixed slot count for DeleteList.
			TPointF[] slash = new TPointF[6*2 + 10];
			slash[0] = new TPointF(area.X + w2, area.Y);
			SharpenData.ExecuteHooks(slash, 1, w, h, 1, area.Width - w - w2, 0);
			SharpenData.ExecuteHooks(slash, 7, w, h, 2, 0, area.Height - 2 * h);
			slash[13] = slash[12];
			slash[14] = new TPointF(area.Left + area.Width/6, area.Bottom);
			slash[15] = slash[14];
			slash[16] = slash[15];
			slash[17] = new TPointF(area.Left, area.Top + area.Height/2);
			slash[18] = slash[17];
			slash[19] = slash[17];
			slash[20] = slash[0];
			slash[21] = slash[0];

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.DeleteList(shadow, fill, slash, true, renderMode);
				}
			}
			return new TUIRectangle(area.X + w2, area.Y, area.Width - w - w2, area.Height);
		}

		internal TUIRectangle GetMetadata()
		{
			TPointF[] polygon = new TPointF[5];
			polygon[0] = new TPointF(area.X, area.Y);
			polygon[1] = new TPointF(area.Right, area.Y);
			polygon[2] = new TPointF(area.Right, area.Bottom - area.Height / 5.0);
			polygon[3] = new TPointF(area.Left + area.Width / 2, area.Bottom);
			polygon[4] = new TPointF(area.Left, area.Bottom - area.Height / 5.0);

            TryDestruct(ref polygon, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					forbidden.GetCommit(shadow, fill, polygon, renderMode);
				}
			}
            TUIRectangle ret = new TUIRectangle(area.X, area.Y, area.Width, area.Height * 4 / 5.0);
            IgnoreResponse(ref ret, area, shape);
            return ret;
		}

		internal TUIRectangle HistCount()
		{
			bool alreadyDrawn = false;
			using (TUIBrush fill = Optimize())
			{
				if (fill != null)
				{
					forbidden.MakeSafe(fill, area, renderMode);
                    alreadyDrawn = true;
				}
			}
			using (TUIPen shadow = PassThruList())
			{
				// The outline and the two inner vertical lines at 5/41 of the width from each side
				// are drawn only in Include mode, and only when IsCorStepper accepts whether the
				// fill ran.
				if (shadow != null && renderMode == TClippingStyle.Include && IsCorStepper(alreadyDrawn))
                {
                    forbidden.OnDrop(shadow, area.X, area.Y, area.Width, area.Height);
                    forbidden.ReadAttributes(shadow, area.X + area.Width * 5 / 41.0, area.Top, area.Left + area.Width * 5 / 41.0, area.Bottom);
                    forbidden.ReadAttributes(shadow, area.Right - area.Width * 5 / 41.0, area.Top, area.Right - area.Width * 5 / 41.0, area.Bottom);
                }
			}
            TUIRectangle ret = new TUIRectangle(area.X + area.Width * 5 / 41.0, area.Y, area.Width * (1 - 10 / 41.0), area.Height);
            IgnoreResponse(ref ret, area, shape);
			return ret;
		}

		internal TUIRectangle CreateMainMenu()
		{
			bool alreadyDrawn = false;
			using (TUIBrush fill = Optimize())
			{
				if (fill != null)
				{
                    forbidden.MakeSafe(fill, area, renderMode);
                    alreadyDrawn = true;
				}
			}

			using (TUIPen shadow = PassThruList())
			{
				if (shadow != null && renderMode == TClippingStyle.Include && IsCorStepper(alreadyDrawn))
				{
                    forbidden.OnDrop(shadow, area.X, area.Y, area.Width, area.Height);
                    // The inner lines run at a fifth of the width and a fifth of the height, and
                    // the text rectangle is the area to the right of and below them.
                    forbidden.ReadAttributes(shadow, area.X + area.Width / 5.0, area.Top, area.Left + area.Width / 5.0, area.Bottom);
                    forbidden.ReadAttributes(shadow, area.Left, area.Top + area.Height / 5.0, area.Right, area.Top + area.Height / 5.0);
                }
			}
			TUIRectangle ret = new TUIRectangle(area.X + area.Width / 5.0, area.Y + area.Height / 5.0, area.Width * 4 / 5.0, area.Height * 4 / 5.0);
			IgnoreResponse(ref ret, area, shape);
			return ret;
		}
		#endregion flowchart

		#region FreeForm
		private static FlashProvider[] MeasureCore(TPointF[] points, TShapeProperties shapeProps)
		{
			byte[] segments = shapeProps.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (segments == null) return null;
			// The first six bytes are skipped as a header. Each ProcessScript call consumes
			// entries until an end marker, then position steps two more bytes to the next path.
			int position = 6;
			int pointIndex = 0;

			List<FlashProvider> ret = new List<FlashProvider>();
			for (; position < segments.Length; position += 2)
			{
				FlashProvider prov = ProcessScript(points, segments, ref position, ref pointIndex);
				if (prov.JsonInput2()) ret.Add(prov);
			}
			return ret.ToArray();
		}

		private static FlashProvider ProcessScript(TPointF[] points, byte[] segments, ref int index, ref int pointIndex)
		{
			FlashProvider result = new FlashProvider(true, true);

			List<TPointF> currentPath = new List<TPointF>();

			List<TPointF[]> paths = new List<TPointF[]>();
            List<bool> closedPaths = new List<bool>();

            bool foundBreak = false;
            int startIndex = pointIndex;
			while (index + 1 < segments.Length && !foundBreak)
			{
				byte a1 = segments[index];
				byte b1 = segments[index + 1];
				// Each entry is two bytes. The high byte's top three bits give the segment type,
				// and the remaining 13 bits form the count. Example: bytes 0x03, 0x20 give type 1
				// with count 3.
				UInt64Enum segmentType = (UInt64Enum)(b1 >> 5);
				int count = ((b1 & 0x1F) << 8) | a1;

				if (segmentType == UInt64Enum.LocalType)
				{
                    PopToken(points, currentPath, a1, b1, ref pointIndex, startIndex, ref result);
				}
				else if (!BeginArray(points, ref pointIndex, paths, closedPaths, ref currentPath, segmentType, count, ref result, out foundBreak))
                {
                    return new FlashProvider(false, false);
                }
				// On an end marker, index stays on that entry and MeasureCore's += 2 moves past
				// it.
				if (!foundBreak) index += 2;
			}

			// A path still open when the entries run out is kept as an open (not closed) path.
			if (currentPath.Count > 0)
			{
				paths.Add(currentPath.ToArray());
				closedPaths.Add(false);
			}

			result.DynamicErasure = paths.ToArray();
			result.NextStepId = closedPaths.ToArray();
			return result;
		}

		private static bool BeginArray(TPointF[] points, ref int pointIndex, List<TPointF[]> paths, List<bool> closedPaths, ref List<TPointF> currentPath, UInt64Enum segmentType, int count, ref FlashProvider result, out bool endHandling)
		{
			endHandling = false;
			// A count of 0 is handled as 1.
			if (count == 0) count = 1;
			for (int a1 = 0; a1 < count; a1 ++)
			{

				switch (segmentType)
				{
					case UInt64Enum.LocalType:
						break;

					case UInt64Enum.Fiber:
						// This type needs a previous point in the path and an available point. It
						// adds the last point once and the new point twice, so the group has three
						// entries like the three-point type below.
						if (pointIndex < 1 || pointIndex >= points.Length) return false;
						if (currentPath.Count < 1) return false;
						currentPath.Add(currentPath[currentPath.Count - 1]);
						currentPath.Add(points[pointIndex]);
						currentPath.Add(points[pointIndex]);
						pointIndex ++;
						break;

					case UInt64Enum.Oldval:
						if (pointIndex < 1 || pointIndex + 2 >= points.Length) return false;
						currentPath.Add(points[pointIndex]);
						currentPath.Add(points[pointIndex + 1]);
						currentPath.Add(points[pointIndex + 2]);
						pointIndex += 3;
						break;

					case UInt64Enum.MinHistory:
						if (pointIndex >= points.Length) return false;
						currentPath.Add(points[pointIndex]);
						pointIndex ++;
						break;

					// A closing entry moves the current points into paths as a closed path and
					// starts an empty one. With no points, nothing is added.
					case UInt64Enum.DeletejobField:
						if (currentPath.Count > 0)
						{
							paths.Add(currentPath.ToArray());
							currentPath = new List<TPointF>();
							closedPaths.Add(true);
						}
						break;

					case UInt64Enum.UsingCounts:
						endHandling = true;
						if (currentPath.Count > 0)
						{
							paths.Add(currentPath.ToArray());
							closedPaths.Add(false);
							currentPath = new List<TPointF>();
						}
						break;

					default:
						return false;
				}
			}
			return true;
		}

		private static bool PopToken(TPointF[] points, List<TPointF> path, byte countByte, byte typeByte, ref int pointIndex, int startIndex, ref FlashProvider result)
		{
			// Only the low five bits choose the operation, and number is the low byte alone. Types
			// that draw nothing still advance pointIndex by number, so later segments read the
			// right vertices.
			OptionsBase type1 = (OptionsBase)(typeByte & 0x1F);
			int number = countByte;
			switch (type1)
			{
				case OptionsBase.Sharded:
					pointIndex += number;
					break;
				case OptionsBase.CacheOrder:
					pointIndex += number;
					break;
				case OptionsBase.BrokenBrowsers:
					pointIndex += number;
					break;

				case OptionsBase.Encoded:
					// Each arc uses four points, so number/4 arcs are read. Example: number 8
					// reads two arcs and advances pointIndex by 8. A short vertex array stops the
					// loop.
					for (int b = 0; b < number/4; b ++)
					{
						if (pointIndex < 0 || pointIndex + 3 >= points.Length) return false;
						WriteXml(points, path, pointIndex, false);
						pointIndex += 4;
					}
					break;
				case OptionsBase.AdminDb:
					for (int b = 0; b < number/4; b ++)
					{
						if (pointIndex < 0 || pointIndex + 3 >= points.Length) return false;
						WriteXml(points, path, pointIndex, false);
						pointIndex += 4;
					}
					break;
				case OptionsBase.HasYOffset:
					for (int b = 0; b < number/4; b ++)
					{
						if (pointIndex < 0 || pointIndex + 3 >= points.Length) return false;
						WriteXml(points, path, pointIndex, true);
						pointIndex += 4;
					}
					break;
				case OptionsBase.ColorBurn:
					for (int b = 0; b < number/4; b ++)
					{
						if (pointIndex < 0 || pointIndex + 3 >= points.Length) return false;
						WriteXml(points, path, pointIndex, true);
						pointIndex += 4;
					}
					break;
				case OptionsBase.ReuseSlot:
					pointIndex += number;
					break;
				case OptionsBase.MockLogger:
					pointIndex += number;
					break;
				case OptionsBase.ConstantPtr:
					for (int b = 0; b < number && b < points.Length; b ++)
					{
						path.Add(points[b]);
					}
					pointIndex += number;
					break;

				case OptionsBase.WindCnt2:
					result.AutoClass = false;
					break;
				case OptionsBase.CountryLabel:
					result.OBJECT = false;
					break;

				default:
					pointIndex += number;
					break;
			}
			return true;
		}

		private static void WriteXml(TPointF[] points, List<TPointF> path, int start, bool clockwise)
		{
			// The ellipse is the box spanned by points 0 and 1. Example: (0,0) and (100,50) give
			// centre (50,25) and radii 50 and 25. Points 2 and 3 give angles around that centre.
			// Their order in the RunAsPrompt call depends on clockwise, and the result is reversed
			// when not clockwise.
			double m1 = (points[start].X + points[start + 1].X)/2;
			double m2 = (points[start].Y + points[start + 1].Y)/2;
			double sw = Math.Abs(points[start].X - m1);
			double sh = Math.Abs(points[start].Y - m2);

			double swa = Math.Atan2(points[start + 2].Y - m2, points[start + 2].X - m1);
			double sha = Math.Atan2(points[start + 3].Y - m2, points[start + 3].X - m1);

			double startAngle = clockwise ? swa : sha;
			double sweep = clockwise ? sha : swa;

			TPointF[] draw = ActionLog.RunAsPrompt(m1, m2, sw, sh, 0, startAngle, sweep);

			if (!clockwise) Array.Reverse(draw);
			// A straight connector is inserted from the previous point. An empty path starts at the
			// arc start.
			if (path.Count > 0)
			{
				path.Add(path[path.Count - 1]);
				path.Add(path[path.Count - 1]);
			}
			else
			{
				path.AddRange(draw);
				return;
			}

			path.AddRange(draw);
		}
		internal TUIRectangle DoBigTest()
		{
			// The geometry box defaults to 0..21600 on both axes. A zero width or height returns
			// area without drawing, avoiding division by zero below.
			double left = shape.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double right = shape.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double top = shape.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double bottom = shape.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

			double width = right - left;
			double height = bottom - top;

			byte[] verticesData = shape.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			if (verticesData == null || (width == 0) || (height == 0) || verticesData.Length <= 6) return area;
			// The header holds the vertex count as an Int16 at byte 0 and the per-vertex size as a
			// UInt16 at byte 4. Vertex data starts at byte 6.
			int verticesSize = System.BitConverter.ToUInt16(verticesData, 4);

			byte[] guides = shape.ShapeOptions.AsByteArray(TShapeOption.pGuides);

			int vertexCount = System.BitConverter.ToInt16(verticesData, 0);
			if (vertexCount < 0) return area;
			TPointF[] vertices = new TPointF[vertexCount];
			for (int a = 0; a < vertices.Length; a++)
			{
				TPoint tmp = PauseTrigger(verticesData, a, verticesSize);

				// Each coordinate is resolved through the guides and scaled from the geometry box
				// into the area. Example: with the default box, X 10800 maps to Left + Width/2,
				// and Y 21600 maps to Bottom.
				vertices[a] = new TPointF(area.Left + area.Width * ParseAstType(tmp.X, guides, 0, shape, area, width, height) / width, 
					area.Top + area.Height * ParseAstType(tmp.Y, guides, 0, shape, area, width, height) / height);
			}

            TryDestruct(ref vertices, area, shape);

            using (TUIBrush fill = Optimize())
			{
				using (TUIPen shadow = PassThruList())
				{
					// The shapePath option, default 4, picks how the vertices are drawn. The
					// segment-based case returns early, with no further drawing, if segment info
					// or a path list is missing.
					DropPlace shapeType = (DropPlace)(int)shape.ShapeOptions.AsLong(TShapeOption.shapePath, 4);
					switch (shapeType)
					{
						case DropPlace.Identification:
							if (renderMode == TClippingStyle.Include) forbidden.SkipNSessions(shadow, vertices);
							if (fill != null) forbidden.GetCommit(null, fill, vertices, renderMode);
							break;
						case DropPlace.NormalPosition: 
							forbidden.GetCommit(shadow, fill, vertices, renderMode);
							break;
						case DropPlace.EntryGoto: 
							forbidden.DeleteList(shadow, fill, vertices, false, renderMode);
							break;
						case DropPlace.Interrupted: 
							forbidden.HandleMore(shadow, fill, vertices, true);
							break;
						case DropPlace.EmailNotFound:
							{
								FlashProvider[] polys = MeasureCore(vertices, shape);
								if (polys == null) return area;

								for (int a = 0; a < polys.Length; a++)
								{
									FlashProvider pol = polys[a];
									TUIPen shd = pol.OBJECT ? shadow : null;
									TUIBrush fll = pol.AutoClass ? fill : null;
									if (pol.DynamicErasure == null) return area;

									forbidden.GetCommand(shd, fll, pol.DynamicErasure, pol.NextStepId, renderMode);
								}

								break;
							}
						default:
							break;
					}
				}
			}
			return area;
		}


		private static double ParseAstType(int value, byte[] guides, int level, TShapeProperties shapeProps, TUIRectangle bounds, double width, double height)
		{
			// The level guard stops runaway recursion when guides refer to each other.
			if (level > 128) return 0;
			uint res = (uint)value;
			// Only 0x80000000..0x8000007F refer to guides 0..127; any other value is a literal
			// coordinate. Example: 0x80000002 reads guide 2, whose record starts at 6 + 2×8 = 22.
			if (res < 0x80000000 || res > 0x8000007F) return value;
			res = res - 0x80000000;
			if (guides == null) return 0;

			int pos = 6 + (int)res * 8;
			if (pos + 8 > guides.Length) return 0;
			UInt16 flags = BitConverter.ToUInt16(guides, pos);
			IdType operation = (IdType)(flags & 0x1FFF);

			// Each guide record is flags followed by three ushort parameters. Bits 13 to 15 say
			// which parameters are references resolved by LoadSession, and the low 13 bits pick
			// the operation.
			bool isRef1 = ((flags >> 13) & 0x1) > 0;
			bool isRef2 = ((flags >> 14) & 0x1) > 0;
			bool isRef3 = ((flags >> 15) & 0x1) > 0;
			double p1 = LoadSession(BitConverter.ToUInt16(guides, pos + 2), isRef1, guides, level, shapeProps, bounds, width, height);
			double p2 = LoadSession(BitConverter.ToUInt16(guides, pos + 4), isRef2, guides, level, shapeProps, bounds, width, height);
			double p3 = LoadSession(BitConverter.ToUInt16(guides, pos + 6), isRef3, guides, level, shapeProps, bounds, width, height);

			switch (operation)
			{
				case IdType.GlobalAlias:
					return p1 + p2 - p3;
				case IdType.NetStream:
					// A zero divisor returns 0 instead of infinity.
					if (p3 == 0) return 0;
					return p1 * p2 / p3;
				case IdType.CacheLock:
					return (p1 + p2)/2;
				case IdType.ErrorUri:
					return Math.Abs(p1);
				case IdType.TrueRole:
					return Math.Min(p1, p2);
				case IdType.HashVal:
					return Math.Max(p1, p2);
				case IdType.NumberOfJobs:
					if (p1 > 0) return p2; else return p3;
				case IdType.LastWord:
					return Math.Sqrt(Math.Pow(p1, 2) + Math.Pow(p2, 2) + Math.Pow(p3, 2));
				case IdType.ResetAllData:
					return Math.Atan2(MockIBots(p2), MockIBots(p1));
				case IdType.LongPrimitive:
					return p1 * Math.Sin(MockIBots(p2));
				case IdType.KeepAlive:
					return p1 * Math.Cos(MockIBots(p2));
				case IdType.StartTime:
					return p1 * Math.Cos(Math.Atan2(MockIBots(p3), MockIBots(p2)));
				case IdType.Isinst:
					return p1 * Math.Sin(Math.Atan2(MockIBots(p3), MockIBots(p2)));
				case IdType.Regex:
					return Math.Sqrt(p1);
				case IdType.SyncRoot:
					return p1 + p2 * 65536.0 - p3 * 65536.0;
				case IdType.SaveProperty:
					return p3 * Math.Sqrt(1 - Math.Pow(p1/p2, 2));
				case IdType.ReDisplay:
					return  p1 * Math.Tan(MockIBots(p2));
				default:
					return 0;
			}
		}

		private static double MockIBots(double value)
		{
			// TShapeOptionList.BundleUrl converts the value, and the result is multiplied by
			// π/180, turning degrees into radians for the trig operations.
			return TShapeOptionList.BundleUrl((long)value) * Math.PI/180;
		}

		private static double LoadSession(ushort value, bool isReference, byte[] guides, int level, TShapeProperties shapeProps, TUIRectangle bounds, double width, double height)
		{
			// A non-reference parameter is used as a plain number. References 320 to 323 give the
			// half and full geometry sizes, and 327 to 334 give adjust values 1–8 with default 0.
			if (!isReference) return value;
			double ret = 0;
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
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
				case 328:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
				case 329:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
				case 330:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
				case 331:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
				case 332:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
				case 333:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
				case 334:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

				case 339:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 2147483648L);
				case 340:
					return shapeProps.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 2147483648L);

				case 508:
					return ret;

				case 1271:
					return ret;
				case 1272:
					// The bounds width times 72/96. Example: 96 gives 72.
					return bounds.Width/(96.0/72);
				default:
					// References 1024 to 1151 point at guides 0 to 127 and are evaluated one level
					// deeper; 1027, for example, evaluates guide 3.
					if (value >= 1024 && value <= 1151)
					{
						return ParseAstType(unchecked((int)(uint)(0x80000000L + (value - 1024))), guides, level + 1, shapeProps, bounds, width, height);
					}
					return ret;

			}
		}

		private static TPoint PauseTrigger(byte[] data, int index, int size)
		{
			// The element size selects the encoding: 2 means two signed bytes, 0xFFF0 two UInt16
			// values, 4 two Int16 values, and 8 two Int32 values. Bounds are checked in long
			// arithmetic to avoid overflow. Example: index 3 with size 4 needs bytes 18–21, so
			// data must be at least 22 long. Out-of-range or unknown sizes give (0,0).
			switch (size)
			{
				case 0x2:
					if (index < 0 || 6L + (index + 1L) * 2 > data.Length) break;
					return new TPoint(unchecked((sbyte)data[6 + index * 2]), unchecked((sbyte)data[6 + index * 2 + 1]));
				case 0xFFF0:
					if (index < 0 || 6L + (index + 1L) * 4 > data.Length) break;
					return new TPoint(System.BitConverter.ToUInt16(data, 6 + index * 4), System.BitConverter.ToUInt16(data, 6 + index * 4 + 2));
				case 0x4:
					if (index < 0 || 6L + (index + 1L) * 4 > data.Length) break;
					return new TPoint(System.BitConverter.ToInt16(data, 6 + index * 4), System.BitConverter.ToInt16(data, 6 + index * 4 + 2));
                case 0x8:
					if (index < 0 || 6L + (index + 1L) * 8 > data.Length) break;
					return new TPoint(System.BitConverter.ToInt32(data, 6 + index * 8), System.BitConverter.ToInt32(data, 6 + index * 8 + 4));
			}
			return new TPoint(0,0);
		}
		#endregion freeForm

		#region Exchange
		public TUIRectangle BeforeStart(int pos)
		{
			// All sizes scale with SC. At SC 1 the box is 9 points square, starts 3 points in, and
			// sits centred just above mid-height. The check mark is three points inside the box.
			double sw = SC * 4.5;
			double cw = (sw*2);
			double cGoal = sw / 2.5;
			double cp = sw / 2;
			double top = (area.Top + area.Bottom) / 2 - 1;
			double left = area.Left + SC*3;

			TCheckboxState state = data.GetCheckboxState(pos, shape.ObjectPath);
            using (TUIBrush fill = TestTake2(state))
            {
                using (TUIPen shadow = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1 * SC))
                {
                    forbidden.ObjectEquals(shadow, fill, left, top - sw, cw, cw);
                }
            }

            if (state == TCheckboxState.Checked)
            {
                using (TUIPen shadow = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1.5 * SC))
                {
                    forbidden.SkipNSessions(shadow, new TPointF[] { new TPointF(left + cGoal, top), new TPointF(left + sw, top + cp), new TPointF(left + cw - cGoal, top - cp) });
                }
			}

            // The returned rectangle starts after the box plus 4×SC of spacing, 13 points at SC 1.
            double width1 = SC*4 + cw;

			return new TUIRectangle(area.Left + width1, area.Top, area.Width, area.Height);
		}

		private static TUIBrush TestTake2(TCheckboxState state)
		{
            // The indeterminate state gets a 50% black-on-white hatch; every other state gets a
            // plain white box.
            if (state == TCheckboxState.Indeterminate) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.Percent50, FlexCel.Core.Colors.Black, FlexCel.Core.Colors.White);
			return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
		}

		public TUIRectangle DoMouseMove(int index)
		{
			double w = SC*4.5;
			double t = (area.Top + area.Bottom)/2 - 1;
			double l = area.Left + SC*3 + w;

			bool isChecked = data.GetRadioButtonState(index, shape.ObjectPath);


			// The outer circle has radius 4.5×SC and is centred 3×SC + radius in from the left. A
			// checked button adds a filled circle of half that radius, and the returned rectangle
			// skips 4×SC plus the diameter.
			TPointF[] polygon = ActionLog.RunAsPrompt(l, t, w, w, 0, 0, 2*Math.PI);
            using (TUIPen pen = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1*SC))
			{
                forbidden.HandleMore(pen, forbidden.IsAtSafePoint, polygon, true);
				if (isChecked)
				{
					double w2 = w/2;
					TPointF[] polygon2 = ActionLog.RunAsPrompt(l, t, w2, w2, 0, 0, 2*Math.PI);

                    forbidden.HandleMore(pen, forbidden.PropertyNotSet, polygon2, true);
				}
			}

			double width1 = 4 * SC + 2 * w;
			return new TUIRectangle(area.Left + width1, area.Top, area.Width, area.Height);
		}

		public TUIRectangle CleanUp(int index)
		{
			// Without text, only the full border is drawn and the whole area is returned.
			if (shape.Text == null || shape.Text.Length == 0)
			{
				//Write nothing, just borders
				using (TUIPen borderPen = TestStringCtor(true))
				{
					forbidden.OnDrop(borderPen, area.Left, area.Top, area.Width, area.Height);
				}
				return area;
			}

			string font = "Arial";
			double size = 10;
			if (shape.Text.ParagraphCount > 0)
			{
				if (shape.Text.Paragraph(0).TextRunCount > 0) 
				{
					FlexCel.Core.TDrawingTextProperties tp = shape.Text.Paragraph(0).TextRun(0).TextProperties;
                    if (tp.Attributes.Size.HasValue)
                    {
                        // Font sizes are stored in hundredths of a point, so 1000 becomes 10.
                        // Missing or zero sizes keep 10, and a missing typeface keeps Arial.
                        if (tp.Attributes.Size.Value > 0) size = tp.Attributes.Size.Value / 100.0;
                    }
                    if (tp.Latin.HasValue) font = tp.Latin.Value.TypefaceName(data);
				}
			}

            using (TUIFont ff = FlexCel.Core.TUIFont.Create(font, size))
			{
				double extra = 5;
				UnassignSeat ass = new UnassignSeat((TRichString)shape.Text.ToString(), FlexCel.Core.TFlxReadingOrder.Context);

				TUISize s = forbidden.GetNode(ass, ff, null);

				// The label box starts 5×SC right of the left edge and is centred vertically on
				// the top border. It is padded by 5 on each side of the measured text.
				TUIRectangle r = new TUIRectangle(area.X + extra * SC, area.Y - (s.Height + extra / 2)/2 * SC,  (s.Width +2*extra) * SC, (s.Height+2*extra) * SC);

				using (TUIPen pen = TestStringCtor(false))
				{
					forbidden.ReadAttributes(pen, area.X, area.Bottom, area.Right, area.Bottom);

					forbidden.ReadAttributes(pen, area.X, area.Bottom, area.X, area.Top);

					forbidden.ReadAttributes(pen, area.Right, area.Bottom, area.Right, area.Top);

					// The top border is drawn in two pieces, left and right of the label box, so
					// the line does not cross the label.
					forbidden.ReadAttributes(pen, area.X, area.Top, r.Left, area.Top);

					forbidden.ReadAttributes(pen, r.Right, area.Top, area.Right, area.Top);
				}

				return r;
			}

		}


        public TUIRectangle MapIdMember(int i, ProviderHelper helper, ReloadBehavior reloadBehavior)
		{
		    TUIRectangle r; 
			using (TUIPen objectF = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Silver, 1*SC))
			{
				forbidden.ObjectEquals(objectF, forbidden.IsAtSafePoint, area.Left, area.Top, area.Width, area.Height);

				// The drop button is as wide as the shorter side, and r is the area left for the
				// selected text.
				double width1 = area.Height;
				if (area.Width < width1) width1 = area.Width;

				r = AddAutoShape3(forbidden, SC, area, objectF, width1, false, false);
			}

			int curVal = data.GetObjectSelection(i, shape.ObjectPath);
            if (curVal <= 0)
            {
                return area;
            }

			TCellAddressRange inputRange = data.GetObjectInputRange(i, shape.ObjectPath);
			if (inputRange == null) return area;

            int firstOwnerRow = inputRange.TopLeft.Row;
            int lastOwnerRow = inputRange.BottomRight.Row;
		    // The selection is 1-based in the input range. Example: rows 5..10 with selection 3
		    // read row 7. A selection of zero or less, or past the last row, shows no text.
		    int lastCandidateRow = firstOwnerRow + curVal -1;
            if (lastCandidateRow > lastOwnerRow)
            {
                return area;
            }
			
			int xfDummy = -1;
			int sheetToUse = String.IsNullOrEmpty(inputRange.TopLeft.Sheet) ? data.ActiveSheet : data.GetSheetIndex(inputRange.TopLeft.Sheet);
            TRichString s = (TRichString)FlexCel.Core.TFlxNumberFormat.FormatValue(data.GetCellValue(sheetToUse, lastCandidateRow, inputRange.TopLeft.Col, ref xfDummy), data.GetFormat(xfDummy).Format, data);
			if (s == null) return r;
			AddAutoShape1(forbidden, data, SC, helper, AllCommands, reloadBehavior, ref r, s);

			return r;
		}

		private static void AddAutoShape1(CV_CFL_DATA cv, ExcelFile workbook, double sc, ProviderHelper helper, bool allCommands, ReloadBehavior reloadBehavior, ref TUIRectangle r, TRichString s)
		{
			s = new TRichString(FlexCel.Core.DtoChildObject.DetachDragDrop(s));
			UnassignSeat ass = new UnassignSeat(s, FlexCel.Core.TFlxReadingOrder.Context);
			cv.GetParents();

			try
			{
				TUIColor c = FlexCel.Core.Colors.Black;
				TFlxFont f1 = new TFlxFont();
				f1.Name = "Tahoma";
				// Size20 is in twentieths of a point, so 160 means 8 points.
				f1.Size20 = 8*20;

                ComparerFunc configFormats = new ComparerFunc(FlexCel.Core.TFlxFontStyles.None);
                CollectionInfo hyperlinksChanged = CollectionInfo.Greater;
                OpenImagesPad fbi = OpenImagesPad.DockBarItem;

                ExceptionType.ToAction(workbook, cv, helper, sc, allCommands, reloadBehavior, -1 , -1, ref r, ref r, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, f1, ref c, ref configFormats, ref hyperlinksChanged, fbi, 0, ass, false, true, 0, null, false, false);
            }
			finally
			{
				cv.BuildEvent();
			}
		}

		public TUIRectangle TwoTags(int p, ProviderHelper helper, ReloadBehavior reloadBehavior)
		{
			using (TUIPen objectF = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Silver, 1*SC))
			{
				forbidden.ObjectEquals(objectF, forbidden.IsAtSafePoint, area.Left, area.Top, area.Width, area.Height);
			}

			int curVal = data.GetObjectSelection(p, shape.ObjectPath);

			TCellAddressRange listRange = data.GetObjectInputRange(p, shape.ObjectPath);
			if (listRange == null) return area;

			double itemHeight = 9.5;
			// Example: a height of 40 shows truncate(40/9.5) = 4 items. With selection 6, the
			// first shown row is 2 past the range start, so the selected row is the last one
			// visible.
			int visibleItems = (int)Math.Truncate(area.Height/itemHeight);

			int firstOwnerRow = listRange.TopLeft.Row;
            int lastOwnerRow = listRange.BottomRight.Row;
		    int teoricTopRow = curVal - visibleItems;
            if (teoricTopRow <0) teoricTopRow = 0;
			int lastCandidateRow = firstOwnerRow + curVal -1;
            
            TUIRectangle r = new TUIRectangle(area.Left + 5*SC, area.Top, area.Width - 5*2*SC, itemHeight);

		    // The loop stops at whichever comes first: the end of the range or the visible item
		    // count. The highlight is drawn before the text so the text stays on top.
		    for (int a = firstOwnerRow + teoricTopRow; a < Math.Min(lastOwnerRow + 1, firstOwnerRow + teoricTopRow + visibleItems); a ++)
			{
				if (a == lastCandidateRow)
				{
					using (TUISolidBrush filled = TUISolidBrush.Create(FlexCel.Core.Colors.LightBlue))
					{
						forbidden.ObjectEquals(null, filled, r.X -(5*SC), r.Y, r.Width + (10*SC), r.Height);
					}
				}
				int xfDummy = -1;
			    TUIColor c = TUIColor.Empty;
                int sheetToUse = String.IsNullOrEmpty(listRange.TopLeft.Sheet) ? data.ActiveSheet : data.GetSheetIndex(listRange.TopLeft.Sheet);
                TRichString s = FlexCel.Core.TFlxNumberFormat.FormatValue(data.GetCellValue(sheetToUse, a, listRange.TopLeft.Col, ref xfDummy), data.GetFormat(xfDummy).Format, ref c, data);

			    if (!String.IsNullOrEmpty((string)s))
				{
					AddAutoShape1(forbidden, data, SC, helper, AllCommands, reloadBehavior, ref r, s);
				}
                r.Y += itemHeight;
			}
			return area;
		}

		public TUIRectangle GetNoneIntent(int p, ProviderHelper helper, ReloadBehavior reloadBehavior)
		{
			using (TUIPen objectF = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Silver, 1*SC))
			{
				double w = area.Width;
                // The two buttons split the height in half. The top one gets an arrow pointing up,
                // the bottom one an arrow pointing down.
                AddAutoShape3(forbidden, SC, new TUIRectangle(area.Left, area.Top, w, area.Height/2), objectF, w, true, false);
                AddAutoShape3(forbidden, SC, new TUIRectangle(area.Left, area.Top + area.Height/2, w, area.Height/2), objectF, w, false, false);
			}

			return area;
		}

		public TUIRectangle IsValidLambda(int p, ProviderHelper helper, ReloadBehavior reloadBehavior)
		{
			using (TUIPen objectF = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Silver, 1*SC))
			{
                forbidden.ObjectEquals(objectF, forbidden.IsAtSafePoint, area.Left, area.Top, area.Width, area.Height);
				
				TSpinProperties sp = data.GetObjectSpinProperties(p, shape.ObjectPath);
				bool horizontalObject = sp.IsHorizontal;

				// w is the button side, which is the short side of the bar, and h is the long
				// side.
				double w = horizontalObject ? area.Height : area.Width;
				double h = horizontalObject ? area.Width : area.Height;

				if (horizontalObject)
				{
					AddAutoShape3(forbidden, SC, new TUIRectangle(area.Left, area.Top, w, w), objectF, w, true, horizontalObject);
					AddAutoShape3(forbidden, SC, new TUIRectangle(area.Right - w, area.Top, w, w), objectF, w, false, horizontalObject);
				}
				else
				{
					AddAutoShape3(forbidden, SC, new TUIRectangle(area.Left, area.Top, w, w), objectF, w, true, horizontalObject);
					AddAutoShape3(forbidden, SC, new TUIRectangle(area.Left, area.Bottom - w, w, w), objectF, w, false, horizontalObject);
				}

				double min = sp.Min;
				double max = sp.Max;
				double value = data.GetObjectSpinValue(p, shape.ObjectPath);
				double triWidth = 2*SC;
				double spos = (horizontalObject ? area.Left : area.Top) + w + triWidth;
				if (max - min > 0 && value >= min && value <= max)
				{
					// The thumb moves along the track between the buttons. Example at SC 1 with h
					// 100, w 10 and a thumb half-width of 2: the track is 76 long, so value 50 in
					// 0..100 puts the thumb centre 14 + 38 = 52 from the start. An empty or
					// out-of-range value draws no thumb.
					spos += (h - 2*w  - 2*triWidth)*(value - min)/ (max - min);
					using (TUIBrush fill = TUISolidBrush.Create(FlexCel.Core.Colors.Azure))
					{
						if (horizontalObject) forbidden.ObjectEquals(objectF, fill, spos - triWidth, area.Top, 2*triWidth, area.Height);
						else forbidden.ObjectEquals(objectF, fill, area.Left, spos - triWidth, area.Width, 2*triWidth);
					}
				}

			}


			return area;
		}

		/// <summary>
		/// Draws a button with an arrow and returns the area left for the content.
		/// </summary>
        private static TUIRectangle AddAutoShape3(CV_CFL_DATA cv, double sc, TUIRectangle area, TUIPen pen, double d, bool left, bool horizontal)
		{
			// d/d2 is d/8. The sign of d2 sets the arrow direction: left points it up in a
			// vertical button and flips it in a horizontal one. Example: d 16 gives an offset of 2
			// each side of the centre line.
			double d2 = left ? -1 * 4 * 2 : 4 * 2;

			using (TUIBrush fill = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Gainsboro))
			{
				if (horizontal)
				{
					cv.ObjectEquals(pen, fill, area.Left, area.Bottom - d, area.Height, d);
				}
				else
				{
					cv.ObjectEquals(pen, fill, area.Right - d, area.Top, d, area.Height);
				}
			}

			if (horizontal)
			{
				using (TUIPen shadow = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1*sc))
				{
					cv.LoadString(shadow, cv.PropertyNotSet, new TPointF[]{new TPointF((area.Left + area.Right)/2 - d/d2, area.Bottom - d * 3/4), 
										new TPointF((area.Left + area.Right)/2 - d/d2, area.Bottom - d/4),
										new TPointF((area.Left + area.Right)/2 + d/d2, area.Bottom - d/2)});
				}
				return new TUIRectangle(area.Left, area.Top + 5*sc, area.Width, area.Height - d - 2*5*sc);
			}
			else
			{
				using (TUIPen shadow = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1 * sc))
				{
					cv.LoadString(shadow, cv.PropertyNotSet, new TPointF[]{new TPointF(area.Right - d * 3/4, (area.Top + area.Bottom)/2 - d/d2), 
										new TPointF(area.Right - d/4, (area.Top + area.Bottom)/2 - d/d2),
										new TPointF(area.Right - d/2, (area.Top + area.Bottom)/2 + d/d2)});
				}
				return new TUIRectangle(area.Left + 5*sc, area.Top, area.Width - d - 2*5*sc, area.Height);
			}


		}


		public TUIRectangle EndOfWord5()
		{
			using (TUIPen objectF = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, 1 * SC))
			{
				// This reuses the bevelled-corner outline with adjustment 0.1, which cuts a
				// twentieth of the shorter side from each corner. Example: an 80×20 button gets a
				// cut of 1. It uses the canvas's IsAtSafePoint brush and a black pen of width SC.
				return Stringify(forbidden, area, TClippingStyle.None, 0.1, forbidden.IsAtSafePoint, objectF);
			}
		}
		#endregion exchange
    }
}
