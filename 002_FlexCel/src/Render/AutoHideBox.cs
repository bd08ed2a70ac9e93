using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;


using System.Runtime.InteropServices;


namespace FlexCel.Render
{
	/// <summary>
	/// Declares no fields; every instance method reads the rectangle, shape properties, graphics
	/// target and clipping mode that the base constructor receives.
	/// </summary>
	internal class AutoHideBox: MINMAXINFO
	{
		/// <summary>
		/// Passes every argument unchanged to the base constructor; nothing is computed here.
		/// </summary>
		public AutoHideBox(IFlxGraphics tracker2, ExcelFile GreenStoneQNames, TShapeProperties BnfEntry, AnnotationList DatabaseKeyString, TUIRectangle SeatInfoId, TUIRectangle GreenStoneOIDs, double JobChat, TClippingStyle HeadString, bool ParameterisedType, bool IsAttr, bool IsCoid): base(tracker2, GreenStoneQNames, BnfEntry, DatabaseKeyString, SeatInfoId, GreenStoneOIDs, JobChat, HeadString, ParameterisedType, IsAttr, IsCoid)
		{
		}	

		#region Static
		/// <summary>
		/// Draws one picture held in IgnoreFiles into VertexStructures. It decodes the image,
		/// computes the cropped source rectangle, optionally converts the bitmap to grayscale and
		/// then to bi-level, sets up a mirrored coordinate system when a flip is requested, and
		/// hands everything to DrawImage. Corrupt image data is reported to the trace and
		/// swallowed, so one bad picture does not stop the rest of the drawing.
		/// </summary>
		static internal void BuildTag(IFlxGraphics ExecContext, TCropArea Lexer, long MidNeutered, int HeadTemp, int EntriesLabel, int Buffered, TUIColor CustomSets, bool RoundedDate, bool KeyValuePair, TUIRectangle VertexStructures, MemoryStream IgnoreFiles, MemoryStream AboveWigwam, bool ObEntity, bool TypeScalarElement)
		{
			// The streams were just filled by the caller and are left at their end; without
			// rewinding, decoding would read nothing.
			IgnoreFiles.Position = 0;
			// The alternate stream is optional, so it is only rewound when present.
			if (AboveWigwam != null) AboveWigwam.Position = 0;
			// GetContentNode may return a rasterized copy in place of a large metafile; the using
			// block owns whichever image comes back and disposes it on every exit path.
			using (TUIImage Image1 = GetContentNode(IgnoreFiles, VertexStructures))
			{
				try
				{
					bool ObjectLast;
                    // The crop is measured against the decoded image size, so r is in image
                    // pixels, not in page coordinates.
                    TUIRectangle r = CreateILAst(Lexer, new TUIRectangle(0, 0, Image1.Width, Image1.Height), out ObjectLast);

					// A crop that removes the whole picture, or leaves a zero or negative width or
					// height, draws nothing at all, not even an empty frame.
					if ((ObjectLast) &&
						r.Width > 0 && r.Height > 0)
					{
						// BM starts as the decoded image and is replaced by converted copies; the
						// ReferenceEquals checks below dispose only those copies, never Image1,
						// which belongs to the using block.
						TUIImage BM = Image1;
						try
						{
							// Grayscale is requested by the pictureActive bit read with argument
							// 2, or forced by Refanytype (see ReadForType).
							if (KeyValuePair) 
							{
								BM = Image1.ConvertToGrayscale();
								// Clearing the stream means DrawImage receives only the converted
								// bitmap and no original bytes to fall back on.
								IgnoreFiles = null;
							}
							// Bi-level conversion starts from BM, so when grayscale was also
							// requested it runs on the grayscale copy, not on the original.
							if (RoundedDate)
							{
								IgnoreFiles = null;
								// BiLevel begins as BM so that, if ConvertToBiLevel throws, the
								// finally block still leaves BM pointing at a valid reference.
								TUIImage BiLevel = BM;
								try
								{
									BiLevel = BM.ConvertToBiLevel();
								}
								finally
								{
									// The intermediate grayscale copy is no longer needed once the
									// bi-level copy exists; the original image is never disposed
									// here.
									if (!object.ReferenceEquals(BM, Image1)) BM.Dispose();
									BM = BiLevel;
								}
							}


							// Export returns the rectangle to draw into; when a flip is requested
							// it has already called SaveState and scaled the graphics, so
							// RestoreState below must follow exactly the same condition.
							TUIRectangle drawRect = Export(ExecContext, VertexStructures, ObEntity, TypeScalarElement);
							try
							{
								// The transparency, brightness, contrast and gamma values are the
								// shape options read in ReadForType; drawRect is in the possibly
								// mirrored space and r is the source area inside the image.
								ExecContext.DrawImage(BM, drawRect, r, MidNeutered, HeadTemp, EntriesLabel, Buffered, CustomSets, IgnoreFiles, AboveWigwam);
							}
							finally
							{
								// Matches the early return in Export: state was saved only when at
								// least one flip flag is set, so restoring in any other case would
								// unbalance the graphics state stack.
								if (ObEntity || TypeScalarElement) 
									ExecContext.RestoreState();
							}
						}
						finally
						{
							// Disposes only a converted copy; the decoded original is left to the
							// enclosing using block.
							if (!object.ReferenceEquals(BM, Image1))
							{
								BM.Dispose();
								BM = null;
							}
						}
					}
				}
				catch (ExternalException ex)
				{
                    // Errors raised while decoding or drawing are written to the trace only when
                    // listeners are attached; in every case the picture is skipped and the
                    // exception does not propagate.
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(ex.Message));
				}
				catch (FlexCelException ex)
				{
                    // Same handling as above for errors raised by the library's own exception
                    // type.
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(ex.Message));
				}
			}

		}
		/// <summary>
		/// Turns the four crop amounts into a source rectangle inside an image of AnImage's size.
		/// Crop values are fractions of the image size in units of 1/65536. Example: a 400 x 300
		/// image with CropFromLeft and CropFromRight both 16384 gives SourceW = 400/65536, X1 =
		/// 100, X2 = 300, so the result is (100, 0, 200, 300). ObjectLast comes back false when the
		/// crop starts past the image or its edges cross, and the caller then skips drawing.
		/// </summary>
		private static TUIRectangle CreateILAst(TCropArea Formals, TUIRectangle AnImage, out bool ObjectLast)
		{
            ObjectLast = true;
			// With every crop value zero the whole image rectangle is returned as it is, with no
			// floating-point rounding.
			if (Formals.CropFromLeft != 0 || Formals.CropFromRight != 0 || Formals.CropFromTop != 0 || Formals.CropFromBottom != 0)
			{
                // Height and width are taken from AnImage, which the caller builds as (0, 0, image
                // width, image height), so the results are in pixels of the decoded image.
                double H = AnImage.Height;
				double SourceH = H / 65536.0;
                double W = AnImage.Width;
				double SourceW = W / 65536.0;

				double X1 = (Formals.CropFromLeft) * SourceW;
				double Y1 = (Formals.CropFromTop) * SourceH;
				double X2 = W - ((Formals.CropFromRight) * SourceW);
				double Y2 = H - ((Formals.CropFromBottom) * SourceH);

				// These checks only flag impossible crops; the rectangle is still returned,
				// possibly with a negative size, and the caller also tests the width and height.
				if (X1 > W) ObjectLast = false;
				if (Y1 > H) ObjectLast = false;
				if (X2 < X1) ObjectLast = false  ;
				if (Y2 < Y1) ObjectLast = false;

				return new TUIRectangle(X1, Y1, X2 - X1, Y2 - Y1);
			}
			else
				return AnImage;
		}


		/// <summary>
		/// Prepares a horizontal and/or vertical flip for an image about to be drawn into
		/// DeckMakerId. It saves the graphics state, scales the flipped axes by -1 and maps the
		/// opposite corner through the matching matrix. Example: with a horizontal flip only and a
		/// rectangle from x = 10 to x = 110, the point (110, Top) maps to (-110, Top); drawing 100
		/// units wide from there covers -110..-10, which the -1 scale puts back on 10..110
		/// mirrored. The caller must call RestoreState whenever either flag is true.
		/// </summary>
		private static TUIRectangle Export(IFlxGraphics DrawingCreator, TUIRectangle DeckMakerId, bool ScriptingField, bool StackTag)
		{
			// Without a flip nothing is saved and the rectangle is returned unchanged, which is
			// why the caller restores state only when a flag is set.
			if (!ScriptingField && !StackTag) return DeckMakerId;
			DrawingCreator.SaveState();

			TPointF Dest;
			if (ScriptingField)
			{
				if (StackTag)
				{
					// Both flips: mirroring both axes, so the bottom-right corner becomes the
					// top-left origin of the draw rectangle.
					DrawingCreator.Scale(-1, -1);
					double[] Matrix = {-1, 0, 0, -1, 0, 0};
					Dest =  DrawingCreator.Transform(new TPointF(DeckMakerId.Right, DeckMakerId.Bottom), Matrix);
				}
				else
				{
					DrawingCreator.Scale(-1, 1);
					double[] Matrix = {-1, 0, 0, 1, 0, 0};
					Dest =  DrawingCreator.Transform(new TPointF(DeckMakerId.Right, DeckMakerId.Top), Matrix);
				}
			}
			else
			{
				DrawingCreator.Scale(1, -1);
				double[] Matrix = {1, 0, 0, -1, 0, 0};
				Dest =  DrawingCreator.Transform(new TPointF(DeckMakerId.Left, DeckMakerId.Bottom), Matrix);
			}
			// Width and height stay positive; only the origin moves into the mirrored coordinate
			// space.
			return new TUIRectangle(Dest.X, Dest.Y, DeckMakerId.Width, DeckMakerId.Height);
		}

		/// <summary>
		/// Decodes the picture in KeepJobs. A metafile more than twice the size of Region in either
		/// dimension is rasterized at Region's size and the decoded metafile is disposed. Example:
		/// for a 100 x 50 region, a 250 x 40 metafile is rasterized because 250 &gt; 200. The
		/// caller owns whichever image is returned.
		/// </summary>
		private static TUIImage GetContentNode(MemoryStream KeepJobs, TUIRectangle Region)
		{
			TUIImage Image = TUIImage.FromStream(KeepJobs);
			try
			{
				// An image with no size is returned at once; the metafile check would otherwise
				// compare against meaningless dimensions.
				if (Image.Width <= 0 || Image.Height <= 0) return Image;
				if (Image.IsMetafile)
					if (Image.Width > 2 * Region.Width || Image.Height > 2 * Region.Height)
					{
						try 
						{
							// The rasterized copy is returned and the finally below disposes the
							// decoded metafile, so only one image reaches the caller.
							return Image.RasterMetafile(Region);
						}
						finally
						{
							// Setting Image to null stops the catch block from disposing the same
							// object a second time if RasterMetafile throws.
							Image.Dispose();
							Image = null;
						}
					}
			}
			catch
			{
				// On any failure the decoded image is released before the exception is rethrown,
				// so nothing leaks when decoding or rasterizing fails.
				if (Image != null) Image.Dispose();
				throw;
			}
			return Image;
		}

		/// <summary>
		/// Copies the four crop shape options into a new TCropArea. An option that is missing
		/// leaves its field as the TCropArea constructor set it, and each present value is
		/// truncated to int.
		/// </summary>
		private static TCropArea AddBehavior(TShapeOptionList SourceOptions)
		{
			TCropArea Result = new TCropArea();

			HasBytes Prop = SourceOptions[TShapeOption.cropFromRight];
			if (Prop != null)
				Result.CropFromRight = (int)Prop.MaxRedirects;

			Prop = SourceOptions[TShapeOption.cropFromTop];
			if (Prop != null)
				Result.CropFromTop = (int)Prop.MaxRedirects;

			Prop = SourceOptions[TShapeOption.cropFromLeft];
			if (Prop != null)
				Result.CropFromLeft = (int)Prop.MaxRedirects;

			Prop = SourceOptions[TShapeOption.cropFromBottom];
			if (Prop != null)
				Result.CropFromBottom = (int)Prop.MaxRedirects;
			
			return Result; 
		}

		#endregion

		#region READ


		/// <summary>
		/// Loads the picture bytes for this shape from tracker and draws the picture with its
		/// background fill and frame. With SecmapSize set only the primary image is fetched.
		/// Otherwise the alternate image is fetched first; when it turns out to be SVG the primary
		/// image is fetched as well and both streams are passed on, and for any other type the
		/// alternate bytes become the only image. Missing image files are reported to the trace and
		/// skipped.
		/// </summary>
		internal void ReadForType(IEmbeddedObjects tracker, int InnerLength, bool BeginLike)
		{
			// Stays Unknown when no data was found, and the drawing steps below then skip the
			// picture while still drawing the fill and frame.
			TXlsImgType ImgType = TXlsImgType.Unknown;

			using (MemoryStream ImageData = new MemoryStream())
			{
				using (MemoryStream AlternateData = new MemoryStream())
				{
					try
					{
                        // These locals start as aliases of the two streams that the using blocks
                        // own; reassigning or nulling them only changes what is passed on, never
                        // what gets disposed.
                        MemoryStream ImageData2 = ImageData;
                        MemoryStream AlternateDatao = AlternateData;

                        if (SecmapSize)
                        {
                            tracker.GetImage(InnerLength, OpenNoRecall.ObjectPath, ref ImgType, ImageData2, true);
                            AlternateDatao = null;
                        }
                        else
                        {
                            // GetImageAlternate reports the image type through its out parameter,
                            // and the branch below uses that type to decide which bytes become the
                            // main picture.
                            tracker.GetImageAlternate(InnerLength, OpenNoRecall.ObjectPath, out ImgType, AlternateDatao, true);
                            // For SVG, the primary image bytes become the main stream and the SVG
                            // bytes travel alongside as the second stream.
                            if (ImgType == TXlsImgType.Svg)
                                tracker.GetImage(InnerLength, OpenNoRecall.ObjectPath, ref ImgType, ImageData2, true);
                            else
                            {
                                // For any other type the alternate bytes are used as the main
                                // picture and no second stream is passed.
                                ImageData2 = AlternateDatao;
                                AlternateDatao = null;
                            }
                        }

                        // GetImage wrote into the stream and left it at its end; BuildTag rewinds
                        // again, but this keeps the stream ready for anything that reads it first.
                        ImageData2.Position = 0;

						// The pen and brush are created once and disposed together after the
						// picture and frame have been drawn.
						using (TUIPen Framepen = ReadAndResolve(false))
						using (TUIBrush FrameBrush = ToLanguage(BeginLike))
						{
							TCropArea FormalsOID = AddBehavior(OpenNoRecall.ShapeOptions);

							// In this branch the order is fill, picture, frame, so the border ends
							// up on top of the picture edges.
							if (SZARRAY.VanityUriSsl == default(RefSym))
							{
								if (FrameBrush != null) QueryProtocol.FillRectangle(FrameBrush, StreamsStream);
								
								// pictureTransparent defaults to -1, brightness to 0, contrast to
								// 65536 and gamma to 0 when the options are absent. The
								// pictureActive bit read with argument 1 feeds BuildTag's bi-level
								// flag, and the bit read with argument 2, or Refanytype, feeds its
								// grayscale flag.
								if (ImgType != TXlsImgType.Unknown)
									BuildTag(QueryProtocol, FormalsOID,
										OpenNoRecall.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
										OpenNoRecall.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
										OpenNoRecall.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
										OpenNoRecall.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),						
										TUIColor.Empty,
										OpenNoRecall.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
										Refanytype || OpenNoRecall.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
										StreamsStream, ImageData2, AlternateDatao, OpenNoRecall.FlipH, OpenNoRecall.FlipV);

								// The frame uses StreamsStream, the whole shape rectangle, not the
								// cropped picture area.
								if (Framepen != null)
									QueryProtocol.DrawRectangle(Framepen, StreamsStream.Left, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height);	
							}
							else
							{
								// With a frame pen this branch only fills the rectangle with the
								// brush and draws no picture.
								if (Framepen != null)
									QueryProtocol.FillRectangle(FrameBrush, StreamsStream);
								else
									if (ImgType != TXlsImgType.Unknown)
                                {
                                    // Without a frame pen the picture is drawn and DrawImage
                                    // receives a color: the solid brush's color when the brush is
                                    // solid, gray for any other brush or none.
                                    TUIColor Color = Colors.Gray;
                                    TUISolidBrush Brush = FrameBrush as TUISolidBrush;

                                    if (Brush != null) Color = Brush.Color;

                                    BuildTag(QueryProtocol, AddBehavior(OpenNoRecall.ShapeOptions),
                                       OpenNoRecall.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                       OpenNoRecall.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                       OpenNoRecall.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                       OpenNoRecall.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                       Color,
                                       OpenNoRecall.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                       Refanytype || OpenNoRecall.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
                                       StreamsStream, ImageData2, AlternateDatao, OpenNoRecall.FlipH, OpenNoRecall.FlipV);

                                }
							}

						}
					}
					catch (FileNotFoundException ex)
					{
                        // Only a missing file is caught here; errors raised while drawing are
                        // handled inside BuildTag.
                        if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));                         
					}
				}
			}
		}

		#endregion

		#region READ Autoshape

		/// <summary>
		/// Draws a plain rectangle shape: the fill honors the clipping mode, while the outline is
		/// drawn only when TheRequestData is None, so clipping passes produce no stroke.
		/// </summary>
		internal void SafeConvert()
		{
			// TestMapField may return null, meaning no fill; using accepts a null resource and
			// disposes nothing.
			using (TUIBrush B = TestMapField())
				if (B != null)
					QueryProtocol.FillRectangle(B, StreamsStream, TheRequestData);

			using (TUIPen P = MatchTags())
				if (P != null && TheRequestData == TClippingStyle.None)
					QueryProtocol.DrawRectangle(P, StreamsStream.X, StreamsStream.Y, StreamsStream.Width, StreamsStream.Height);

		}


        #region Callout

        /// <summary>
        /// Draws a connector line with a small arrowhead from the corner of this shape nearest the
        /// anchor point to AnchorStart. Nothing is drawn without a pen or while a clipping mode is
        /// active. The pen returned by MatchTags is changed to a fixed 0.5 width, solid dash and
        /// small arrow before drawing.
        /// </summary>
        public void ReadSemantics(TUIRectangle AnchorSize, TPointF AnchorStart)
		{
			using (TUIPen P = MatchTags())
				if (P != null && TheRequestData == TClippingStyle.None)
				{
					// These overrides change only the pen instance created for this call, which
					// the using block disposes afterwards.
					P.TailArrow = new TLineArrow(TArrowStyle.Normal, TArrowLen.Small, TArrowWidth.Small);
                    P.Width = 0.5;
                    P.DashStyle = TUIDashStyle.Solid;

					//Start is on the closest corner to end
					double startX = StreamsStream.X + StreamsStream.Width / 2 >= AnchorStart.X ? StreamsStream.X : StreamsStream.Right;
					double startY = StreamsStream.Y + StreamsStream.Height / 2 >= AnchorStart.Y ? StreamsStream.Y : StreamsStream.Bottom;
					double endX = AnchorStart.X;
					double endY = AnchorStart.Y;
                    TUIRectangle area = AnchorSize;
                    // The anchor area is grown by 20 units scaled by BeforeRequest on every side
                    // before testing the line against it.
                    area.Inflate(20 * BeforeRequest, 20 * BeforeRequest);

                    // CheckLine may move both ends through the ref parameters; when it returns
                    // true, the method returns without drawing anything.
                    if (PointOutside.CheckLine(area, ref startX, ref startY, ref endX, ref endY)) return;
					QueryProtocol.DrawLine(P, startX, startY, endX, endY);
				}

		}

		#endregion


		#region Autoshapes

		/// <summary>
		/// Draws a rounded rectangle whose corner factor is adjustValue divided by 10800 and
		/// returns its text rectangle. The brush and pen are disposed right after TestPassword
		/// draws with them.
		/// </summary>
		internal TUIRectangle ReadFileLines()
		{
            // AsSignedLong keeps negative option values negative; 0x0D60 is used when the shape
            // has no adjustValue.
            double Rad = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0D60) / 10800.0;

			using (TUIBrush Texture = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				return TestPassword(QueryProtocol, StreamsStream, TheRequestData, Rad, Texture, Framepen);
			}
		}

        /// <summary>
        /// Builds and draws a rounded rectangle as 25 Bézier points: one start point, then four
        /// blocks of six points, each a straight edge followed by a quarter-circle corner. rad is
        /// half the shorter side times RadiusClass. Example: 200 x 100 with RadiusClass 0.5 gives
        /// rad = 25; the top edge runs 150 units between the corners. The returned text rectangle
        /// is inset by rad/3 on each side.
        /// </summary>
        public static TUIRectangle TestPassword(IFlxGraphics tracker3, TUIRectangle SeatInfoProp, TClippingStyle WebserviceInfo, double RadiusClass, TUIBrush DefaultFlags, TUIPen StartsAt)
        {
            // RadiusClass 1 makes the shorter sides fully round; larger values make the straight
            // runs negative and fold the outline back over itself.
            double rad = Math.Min(SeatInfoProp.Width, SeatInfoProp.Height) / 2 * RadiusClass;

            // 25 = 1 + 4 x 6; the AddLineAndCorner calls at offsets 1, 7, 13 and 19 fill the array
            // exactly.
            TPointF[] Obeziers = new TPointF[25];
            Obeziers[0] = new TPointF(SeatInfoProp.X + rad, SeatInfoProp.Y);
            BezierUtil.AddLineAndCorner(Obeziers, 1, rad, 1, SeatInfoProp.Width - 2 * rad, 0);
            BezierUtil.AddLineAndCorner(Obeziers, 7, rad, 2, 0, SeatInfoProp.Height - 2 * rad);
            BezierUtil.AddLineAndCorner(Obeziers, 13, rad, 3, -(SeatInfoProp.Width - 2 * rad), 0);
            BezierUtil.AddLineAndCorner(Obeziers, 19, rad, 0, 0, -(SeatInfoProp.Height - 2 * rad));

            tracker3.DrawAndFillBeziers(StartsAt, DefaultFlags, Obeziers, true, WebserviceInfo);

            // Example: with rad = 25 on a 200 x 100 rectangle the text area is (X + 8.33, Y +
            // 8.33, 183.33, 83.33).
            return new TUIRectangle(SeatInfoProp.X + rad / 3, SeatInfoProp.Y + rad / 3, SeatInfoProp.Width - 2 * rad / 3, SeatInfoProp.Height - 2 * rad / 3);
        }

        /// <summary>
        /// Draws the triangle with its vertical flip taken only from the shape; ExcludeTypes with
        /// Marker true inverts it.
        /// </summary>
        internal void CreatePanels(double Adj)
		{
			ExcludeTypes(Adj, false);
		}

		/// <summary>
		/// Draws a triangle whose apex sits Adj units in from the left corner on the top edge, with
		/// the base along the bottom. Flips are handled here by swapping the edges used instead of
		/// calling Unload: FlipH swaps left and right and negates the offset, and FlipV swaps top
		/// and bottom. Marker XORs with FlipV, so Marker alone puts the apex on the bottom edge,
		/// and Marker combined with FlipV puts it back on top.
		/// </summary>
		internal void ExcludeTypes(double Adj, bool Marker)
		{
			TPointF[] P = new TPointF[3];

			double Left = OpenNoRecall.FlipH ? StreamsStream.Right : StreamsStream.Left;
			double Right = OpenNoRecall.FlipH ? StreamsStream.Left : StreamsStream.Right;
			double Top = OpenNoRecall.FlipV ^ Marker ? StreamsStream.Bottom : StreamsStream.Top;
			double Bottom = OpenNoRecall.FlipV ^ Marker ? StreamsStream.Top : StreamsStream.Bottom;
			// Negated with FlipH because the apex is then measured from the right edge, moving
			// towards the left.
			double AdjDelta = OpenNoRecall.FlipH ? -Adj : Adj;
			
			P[0] = new TPointF(Left + AdjDelta, Top);
			P[1] = new TPointF(Left, Bottom);
			P[2] = new TPointF(Right, Bottom);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);		 
		}

		/// <summary>
		/// Draws a triangle whose apex position along the top is adjustValue/21600 of the width,
		/// then returns a text rectangle placed in the lower half. Example: an adjust value of
		/// 10800 puts the apex at the middle, and the text box starts at Left + Width/3.65, Width x
		/// (1 - 2/3.65) wide, from the vertical middle down a third of the height.
		/// </summary>
		internal TUIRectangle Compress()
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x2A30) / 21600.0;

			double PanelWidth = StreamsStream.Width * Adj;
			CreatePanels(PanelWidth);


			// The (Adj - 0.5) x Width/2 term shifts the text box along with the apex; at Adj 0.5
			// it is zero.
			TUIRectangle Result = new TUIRectangle(
				StreamsStream.Left + (Adj - 0.5) * StreamsStream.Width / 2 + StreamsStream.Width / 3.65,
				StreamsStream.Top + StreamsStream.Height / 2,
				StreamsStream.Width * (1 - 2 / 3.65),
				StreamsStream.Height * 1.0 / 3.0);

			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

		/// <summary>
		/// Draws the triangle with its apex over the left corner, giving a right angle there, and
		/// returns a text box in its lower-left part: from 1/8 of the width and 58% of the height,
		/// 45% wide and 32.5% tall.
		/// </summary>
		internal TUIRectangle TestOrderBy()
		{
			CreatePanels(0);

			TUIRectangle Result = new TUIRectangle(
				StreamsStream.Left + StreamsStream.Width / 8,
				StreamsStream.Top + StreamsStream.Height * (58.0 / 100.0),
				StreamsStream.Width * (45.0 / 100.0),
				StreamsStream.Height * (32.5 / 100.0));
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}


		/// <summary>
		/// Draws an ellipse filling StreamsStream and returns a text rectangle inset by a third of
		/// each radius. Example: a 300 x 150 shape has radii 150 and 75 and gets a text box inset
		/// 50 horizontally and 25 vertically.
		/// </summary>
		internal TUIRectangle ExitAppDomain()
		{
			double W = StreamsStream.Width / 2.0;
			double H = StreamsStream.Height / 2.0;

            // GetOval takes the top-left corner and the two radii, not the center.
            TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X, StreamsStream.Y, W, H);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);

			return new TUIRectangle(StreamsStream.X + W / 3, StreamsStream.Y + H / 3, StreamsStream.Width - 2 * W / 3, StreamsStream.Height - 2 * H / 3);
		}


		/// <summary>
		/// Draws a single straight line from one corner to the opposite one. FlipH and FlipV choose
		/// which diagonal, by swapping the ends taken as left/right and top/bottom. Only a stroke,
		/// and only when no clipping mode is active. The whole shape rectangle is returned as the
		/// text area.
		/// </summary>
		internal TUIRectangle GetMSUserAsync()
		{
			double Left = OpenNoRecall.FlipH? StreamsStream.Right: StreamsStream.Left;
			double Right = OpenNoRecall.FlipH? StreamsStream.Left: StreamsStream.Right;
			double Top = OpenNoRecall.FlipV? StreamsStream.Bottom: StreamsStream.Top;
			double Bottom = OpenNoRecall.FlipV? StreamsStream.Top: StreamsStream.Bottom;

			using (TUIPen Framepen = MatchTags())
				if (TheRequestData == TClippingStyle.None)
					QueryProtocol.DrawLine(Framepen, Left, Top, Right, Bottom);


			return StreamsStream;
		}


		/// <summary>
		/// Draws a diamond through the midpoints of the four edges and returns the central
		/// half-size rectangle as the text area.
		/// </summary>
		internal TUIRectangle TestQtz259()
		{
			TPointF[] P = new TPointF[4];
			P[0] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Top + StreamsStream.Height / 2);
			P[2] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left, StreamsStream.Top + StreamsStream.Height / 2);

			// Unload gets the points, the rectangle and the shape properties before drawing; the
			// text rectangle below gets the matching AsFound call.
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);

			TUIRectangle Result = new TUIRectangle(
				StreamsStream.Left + StreamsStream.Width / 4,
				StreamsStream.Top + StreamsStream.Height / 4,
				(StreamsStream.Width / 2),
				(StreamsStream.Height / 2));
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}


		/// <summary>
		/// Draws a parallelogram whose top edge is shifted right by Adj and whose bottom edge is
		/// shifted left by the same amount. V is the default adjust value. Example: an adjust value
		/// of 5400 on a 200-wide shape gives Adj = 5400 x 200/21600 = 50. The text area drops Adj
		/// at both sides.
		/// </summary>
		internal TUIRectangle ToRegex(long V)
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, V) * StreamsStream.Width / 21600.0;

			TPointF[] P = new TPointF[4];
			P[0] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);


			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);
			
			TUIRectangle Result =  new TUIRectangle(StreamsStream.Left + Adj, StreamsStream.Top, StreamsStream.Width - 2 * Adj, StreamsStream.Height);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

		/// <summary>
		/// Draws a trapezoid with the full width on top, narrowing by Adj on each side at the
		/// bottom. V is the default adjust value. When ThisEnd is true the points also go through
		/// InternalLog after Unload, in that order. Like the parallelogram, the text area is
		/// narrowed by Adj on each side.
		/// </summary>
		internal TUIRectangle UpdateVisible(long V, bool ThisEnd)
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, V) * StreamsStream.Width / 21600.0;

			TPointF[] P = new TPointF[4];
			P[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom);

			Unload(ref P, StreamsStream, OpenNoRecall);
            if (ThisEnd) InternalLog(ref P, StreamsStream);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);
			
			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Adj, StreamsStream.Top, StreamsStream.Width - 2 * Adj, StreamsStream.Height);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

		/// <summary>
		/// Draws an octagon by cutting each corner Adj units along both edges. Adj scales with the
		/// shorter side, so the cuts stay square on non-square shapes. Example: 300 x 120 with an
		/// adjust value of 5400 gives Adj = 5400 x 120/21600 = 30. The text area is inset by Adj/2
		/// on each side.
		/// </summary>
		internal TUIRectangle AddWarningOnly()
        {
            double side = Math.Min(StreamsStream.Width, StreamsStream.Height);
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x181b) * side / 21600.0;

			TPointF[] P = new TPointF[8];
			P[0] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Top + Adj);
			P[3] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - Adj);
			P[4] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);
			P[5] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom);
			P[6] = new TPointF(StreamsStream.Left, StreamsStream.Bottom - Adj);
			P[7] = new TPointF(StreamsStream.Left, StreamsStream.Top + Adj);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


            // Inset by Adj/2 per side, so the text box reaches the middle of each cut corner.
            TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Adj / 2, StreamsStream.Top + Adj / 2, StreamsStream.Width - Adj, StreamsStream.Height - Adj);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;

		}

        /// <summary>
        /// Draws a hexagon with points at the middle of the left and right edges, set in
        /// horizontally by Adj. K is the default adjust value, and Adj scales with the width only.
        /// </summary>
        internal TUIRectangle GetPeopleAsync(long K)
        {
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, K) * StreamsStream.Width / 21600.0;

            TPointF[] P = new TPointF[6];
            P[0] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);
            P[1] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top);
            P[2] = new TPointF(StreamsStream.Right, StreamsStream.Top + StreamsStream.Height / 2);
            P[3] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);
            P[4] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom);
            P[5] = new TPointF(StreamsStream.Left, StreamsStream.Top + StreamsStream.Height / 2);

            Unload(ref P, StreamsStream, OpenNoRecall);

            using (TUIBrush B = TestMapField())
            using (TUIPen Framepen = MatchTags())
                QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


            // The text area is inset by Adj/2 on all four sides, even though Adj was computed from
            // the width.
            TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Adj / 2, StreamsStream.Top + Adj / 2, StreamsStream.Width - Adj, StreamsStream.Height - Adj);
            AsFound(ref Result, StreamsStream, OpenNoRecall);
            return Result;

        }

		/// <summary>
		/// Draws a pentagon with fixed proportions: the apex at the top center, the side points 3/8
		/// of the height down, and the bottom corners set in 6/31 of the width. The text box drops
		/// the bottom inset at each side and starts two thirds of the way down to the side points.
		/// </summary>
		internal TUIRectangle CreateIntent()
        {
            double adjy = StreamsStream.Height * 3 / 8;
            double adjx = StreamsStream.Width * 6 / 31;

			TPointF[] P = new TPointF[5];
			P[0] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Top + adjy);
			P[2] = new TPointF(StreamsStream.Right - adjx, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left + adjx, StreamsStream.Bottom);
			P[4] = new TPointF(StreamsStream.Left, StreamsStream.Top + adjy);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle Result = new TUIRectangle(
				StreamsStream.Left + adjx,
				StreamsStream.Top + adjy * 2.0 / 3.0,
				StreamsStream.Width - 2 * adjx,
				StreamsStream.Height - adjy * 2.0 / 3.0);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;

		}

		/// <summary>
		/// Draws a cross or plus outline with 12 vertices; arms are cut in by Adj from each corner.
		/// Adj scales with the shorter side. The text area is the central square region, inset by
		/// Adj on every side.
		/// </summary>
		internal TUIRectangle LessThanTest()
		{
            double side = Math.Min(StreamsStream.Width, StreamsStream.Height);

			// Example: 200 x 100 with an adjust value of 5400 gives Adj = 5400 x 100/21600 = 25.
			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * side / 21600.0;

			TPointF[] P = new TPointF[12];
			P[0] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);
			P[3] = new TPointF(StreamsStream.Right, StreamsStream.Top + Adj);
			P[4] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - Adj);
			P[5] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom - Adj);
			P[6] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);
			P[7] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom);
			P[8] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom - Adj);
			P[9] = new TPointF(StreamsStream.Left, StreamsStream.Bottom - Adj);
			P[10] = new TPointF(StreamsStream.Left, StreamsStream.Top + Adj);
			P[11] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top + Adj);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Adj, StreamsStream.Top + Adj, StreamsStream.Width - 2 * Adj, StreamsStream.Height - 2 * Adj);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}
		
		/// <summary>
		/// Draws a cylinder: a body outline (P, 19 points) whose bottom curve bulges downward, plus
		/// a full ellipse for the top face (P2, 13 points). Adj is the height of that ellipse,
		/// scaled from the shape height. With AddIntent the top face is drawn again using the brush
		/// from TestEmptyArray. Otherwise it is outlined without fill, and only when TestReconnect,
		/// given whether a brush exists, returns true.
		/// </summary>
		internal TUIRectangle IfHead(bool AddIntent)
		{
			// Example: a 100-high shape with an adjust value of 5400 gives Adj = 25, so each
			// elliptical face is 25 units tall.
			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * StreamsStream.Height / 21600.0;
			
			// 19 = start point + (6 + 3) x 2: a left side line with the bottom-left corner, a
			// bottom-right corner, a right side line with the top-right corner, and the top-left
			// corner. The corners use half-radii Width/2 and Adj/2, so each pair forms half an
			// ellipse.
			TPointF[] P = new TPointF[19];
			P[0] = new TPointF(StreamsStream.X, StreamsStream.Bottom - Adj / 2);
			BezierUtil.AddLineAndCorner(P, 1, StreamsStream.Width / 2, Adj / 2, 0, 0, -(StreamsStream.Height - Adj));
			BezierUtil.AddCorner(P, 7, StreamsStream.Width / 2, Adj / 2, 1);
			BezierUtil.AddLineAndCorner(P, 10, StreamsStream.Width / 2, Adj / 2, 2, 0, StreamsStream.Height - Adj);
			BezierUtil.AddCorner(P, 16, StreamsStream.Width / 2, Adj / 2, 3);
			Unload(ref P, StreamsStream, OpenNoRecall);

			// 13 = start + 4 corners of 3 points, giving the complete top ellipse whose front half
			// overlaps the body's top edge.
			TPointF[] P2 = new TPointF[13];
			
			P2[0] = new TPointF(StreamsStream.Right, StreamsStream.Top + Adj / 2);
			BezierUtil.AddCorner(P2, 1, StreamsStream.Width / 2, Adj / 2, 2);
			BezierUtil.AddCorner(P2, 4, StreamsStream.Width / 2, Adj / 2, 3);
			BezierUtil.AddCorner(P2, 7, StreamsStream.Width / 2, Adj / 2, 0);
			BezierUtil.AddCorner(P2, 10, StreamsStream.Width / 2, Adj / 2, 1);
			Unload(ref P2, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);
				// The second draw reuses the same pen, so the top face outline matches the body
				// outline.
				if (AddIntent)
					using (TUIBrush Transparent = TestEmptyArray(false, MyThing.Writer))
						QueryProtocol.DrawAndFillBeziers(Framepen, Transparent, P2, true, TheRequestData);
				else if (TestReconnect(B != null))
					QueryProtocol.DrawAndFillBeziers(Framepen, null, P2, true, TheRequestData);
			}


			// The text area starts below the top ellipse and stops at Adj x 3/2 above the bottom,
			// clear of the lower curve.
			TUIRectangle Result = new TUIRectangle(StreamsStream.Left, StreamsStream.Top + Adj, StreamsStream.Width, StreamsStream.Height - Adj * 3 / 2);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;

        }

        /// <summary>
        /// Maps an 8-bit color channel to a lighter or darker value: H 2 and 1 lighten, -1 and -2
        /// darken, any other level returns R unchanged. Results are clamped to 0..255. Example for
        /// R = 100: H 2 gives round(101.49 + 60.47) = 162, H 1 gives ceiling(100 + 50 - 20) = 130,
        /// H -1 gives round(0.1113 + 80.31) = 80, and H -2 gives round(-0.1184 + 60) = 60.
        /// </summary>
        internal static int EvalHsl(int R, int H)
        {
            int outR = R;
            switch (H)
            {
                case 2:
                    outR = (int)Math.Round(101.49 + R * 0.6047);
                    break;
                case 1:
                    outR = (int)Math.Ceiling(R + 50 - R / 5.0);
                    break;
                case -1:
                    outR = (int)Math.Round(0.1113 + R * 0.8031);
                    break;
                case -2:
                    outR = (int)Math.Round(-0.1184 + R * 0.6);
                    break;
            }

            // Clamping keeps the value a valid byte channel; level 2 on R = 255 would otherwise
            // give 256.
            if (outR > 255) return 255;
            if (outR < 0) return 0;
            return outR;
        }

		/// <summary>
		/// Same as DoSomeBigTests with the mode fixed to RefSym.GlobalIgnore; whether any shading
		/// happens therefore depends on that value compared with default(RefSym).
		/// </summary>
		private static TUIBrush SetFilePointer(TUIBrush Brush, ref TUIBrush OtherBrush, int Hue)
		{
			return DoSomeBigTests(Brush, ref OtherBrush, Hue, RefSym.GlobalIgnore);
		}

        /// <summary>
        /// Returns a shaded copy of a solid brush, or the brush itself. Only when SpaRoom10 is
        /// default(RefSym) and the brush is a TUISolidBrush is a new brush created, with each RGB
        /// channel passed through EvalHsl at level SpaRoom6 and alpha kept. The new brush is also
        /// stored in SpaRoom9, and the caller must dispose it; in every other case SpaRoom9 is left
        /// untouched, so the caller never disposes the shared original.
        /// </summary>
        private static TUIBrush DoSomeBigTests(TUIBrush SpaRoom2, ref TUIBrush SpaRoom9, int SpaRoom6, RefSym SpaRoom10)
		{
            // Any non-default mode skips shading and draws the face with the original brush.
            if (SpaRoom10 != default(RefSym)) return SpaRoom2;

            // Gradient, hatch or null brushes are not solid and are returned as they are; null in
            // gives null out, so that face is drawn unfilled.
            TUISolidBrush B = SpaRoom2 as TUISolidBrush;
            if (B != null)
            {
                TUIColor C = B.Color;
                SpaRoom9 = TUISolidBrush.Create(TUIColor.FromArgb(C.A, EvalHsl(C.R, SpaRoom6), EvalHsl(C.G, SpaRoom6), EvalHsl(C.B, SpaRoom6)));
                return SpaRoom9;
            }
            return SpaRoom2;
        }
		/// <summary>
		/// Draws a box in pseudo-3D: a front face (P2), a top face (P3) lightened one level and a
		/// right side face (P4) darkened one level. Adj is the depth, scaled from the shorter side.
		/// Each shaded brush lives only for its own draw call, and the try/finally blocks release
		/// it even when drawing throws. The text area is the front face.
		/// </summary>
		internal TUIRectangle Remove()
		{
            double side = Math.Min(StreamsStream.Width, StreamsStream.Height);

            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * side / 21600.0;


            // The front face sits Adj below the top and Adj short of the right edge; the top and
            // side faces fill the L-shaped strip around it.
            TPointF[] P2 = new TPointF[4];
			P2[0] = new TPointF(StreamsStream.Left, StreamsStream.Top + Adj);
			P2[1] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);
			P2[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);
			P2[3] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);

			Unload(ref P2, StreamsStream, OpenNoRecall);

			TPointF[] P3 = new TPointF[4];

			P3[0] = new TPointF(StreamsStream.Left, StreamsStream.Top + Adj);
			P3[1] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);
			P3[2] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			P3[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);

			Unload(ref P3, StreamsStream, OpenNoRecall);


			TPointF[] P4 = new TPointF[4];

			P4[0] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);
			P4[1] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			P4[2] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - Adj);
			P4[3] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom);

			Unload(ref P4, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				// The front face is drawn first with the unmodified brush, then the top and side
				// faces, which share its edges.
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P2, TheRequestData);

				TUIBrush SpaRoom2 = null;

				TUIBrush SpaRoom3;
				try	
				{
                    // SpaRoom2 stays null unless a new shaded brush was created, so the finally
                    // only disposes what DoSomeBigTests allocated, never B itself.
                    SpaRoom3 = DoSomeBigTests(B, ref SpaRoom2, 1, SZARRAY.VanityUriSsl);
					QueryProtocol.DrawAndFillPolygon(Framepen, SpaRoom3, P3, TheRequestData);
				}
				finally
				{
					// Resetting to null after disposing keeps the variable from holding a disposed
					// brush.
					if (SpaRoom2 != null) SpaRoom2.Dispose();
					SpaRoom2 = null;
				}

				TUIBrush SpaRoom9 = null;

				TUIBrush SpaRoom4;
				try	
				{
					SpaRoom4 = DoSomeBigTests(B, ref SpaRoom9, -1, SZARRAY.VanityUriSsl);
                    QueryProtocol.DrawAndFillPolygon(Framepen, SpaRoom4, P4, TheRequestData);
				}
				finally
				{
					if (SpaRoom9 != null) SpaRoom9.Dispose();
					SpaRoom9 = null;
				}
			}
			
			
			TUIRectangle Result = new TUIRectangle(StreamsStream.Left, StreamsStream.Top + Adj, StreamsStream.Width - Adj, StreamsStream.Height - Adj);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;

		}


		/// <summary>
		/// Draws a bevelled rectangle. When Shaded, an inner face inset by Adj is surrounded by
		/// four trapezoid edge faces: top lightened one level, right darkened two levels, bottom
		/// darkened one level and left lightened two levels. Otherwise only the full rectangle is
		/// drawn with the plain brush. Adj is the bevel width, scaled from the shorter side, and
		/// the text area is always the inner face.
		/// </summary>
		internal TUIRectangle DoesNotMatch()
		{
            double side = Math.Min(StreamsStream.Width, StreamsStream.Height);

            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0xA8C) * side / 21600.0;

			TPointF[] P2 = null;
			TPointF[] P3 = null;
			TPointF[] P4 = null;
			TPointF[] P5 = null;
			TPointF[] P6 = null;

			// The same test that chooses the edge faces is passed again to DoSomeBigTests below,
			// so the top and right faces are shaded whenever they are drawn.
			bool Shaded = SZARRAY.VanityUriSsl == default(RefSym);

			// Each edge face is a trapezoid joining one outer side to the matching side of the
			// inner face.
			if (Shaded)
			{
			
				P2 = new TPointF[4];
				P2[0] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top + Adj);
				P2[1] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);
				P2[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom - Adj);
				P2[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom - Adj);
				Unload(ref P2, StreamsStream, OpenNoRecall);

				P3 = new TPointF[4];

				P3[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
				P3[1] = new TPointF(StreamsStream.Right, StreamsStream.Top);
				P3[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);
				P3[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top + Adj);

				Unload(ref P3, StreamsStream, OpenNoRecall);


				P4 = new TPointF[4];

				P4[0] = new TPointF(StreamsStream.Right, StreamsStream.Top);
				P4[1] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
				P4[2] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom - Adj);
				P4[3] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + Adj);

				Unload(ref P4, StreamsStream, OpenNoRecall);

				P5 = new TPointF[4];

				P5[0] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
				P5[1] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
				P5[2] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom - Adj);
				P5[3] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Bottom - Adj);
				
				Unload(ref P5, StreamsStream, OpenNoRecall);
				

				P6 = new TPointF[4];

				P6[0] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
				P6[1] = new TPointF(StreamsStream.Left, StreamsStream.Top);
				P6[2] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top + Adj);
				P6[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom - Adj);

				Unload(ref P6, StreamsStream, OpenNoRecall);
			}
			else
			{
				// Without shading the edge arrays stay null and are never drawn, because the same
				// Shaded flag guards the drawing below.
				P2 = new TPointF[4];
				P2[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
				P2[1] = new TPointF(StreamsStream.Right, StreamsStream.Top);
				P2[2] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
				P2[3] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			}


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P2, TheRequestData);

				// The bottom and left faces go through SetFilePointer, so their shading depends on
				// RefSym.GlobalIgnore rather than on the flag used for the top and right faces.
				if (Shaded)
				{
					TUIBrush SpaRoom2 = null;
					TUIBrush SpaRoom3;
					try	
					{
                        SpaRoom3 = DoSomeBigTests(B, ref SpaRoom2, 1, SZARRAY.VanityUriSsl);
						QueryProtocol.DrawAndFillPolygon(Framepen, SpaRoom3, P3, TheRequestData);
					}
					finally
					{
						if (SpaRoom2 != null) SpaRoom2.Dispose();
						SpaRoom2 = null;
					}

					TUIBrush SpaRoom9 = null;

					TUIBrush SpaRoom4; 
					try	
					{
                        SpaRoom4 = DoSomeBigTests(B, ref SpaRoom9, -2, SZARRAY.VanityUriSsl);
						QueryProtocol.DrawAndFillPolygon(Framepen, SpaRoom4, P4, TheRequestData);
					}
					finally
					{
						if (SpaRoom9 != null) SpaRoom9.Dispose();
						SpaRoom9 = null;
					}

					TUIBrush SpaRoom25 = null;

					TUIBrush SpaRoom5; 
					try	
					{
                        SpaRoom5 = SetFilePointer(B, ref SpaRoom25, -1);
						QueryProtocol.DrawAndFillPolygon(Framepen, SpaRoom5, P5, TheRequestData);
					}
					finally
					{
						if (SpaRoom25 != null) SpaRoom25.Dispose();
						SpaRoom25 = null;
					}

					TUIBrush SpaRoom19 = null;

					TUIBrush SpaRoom6; 
					try	
					{
						SpaRoom6 = SetFilePointer(B, ref SpaRoom19, 2);
						QueryProtocol.DrawAndFillPolygon(Framepen, SpaRoom6, P6, TheRequestData);
					}
					finally
					{
						if (SpaRoom19 != null) SpaRoom19.Dispose();
						SpaRoom19 = null;
					}
				}
			}
			
			
			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Adj, StreamsStream.Top + Adj, StreamsStream.Width - 2 * Adj, StreamsStream.Height - 2 * Adj);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;

		}

		/// <summary>
		/// Draws a rectangle with one folded corner at the bottom right: a pentagon body (P) plus a
		/// darkened fold drawn as Béziers (P3). The fold size is (1 - adjustValue/21600) of each
		/// dimension. Example: an adjust value of 18900 on a 200 x 100 shape gives Adj = 0.125, so
		/// X = 25 and Y = 12.5. The fold is drawn only when TestReconnect, given whether a brush
		/// exists, returns true. The text area stops above the fold height.
		/// </summary>
		internal TUIRectangle RemoveEffect()
		{
			// A larger adjust value means a smaller fold; an adjust value of 21600 leaves no fold
			// at all.
			double Adj = 1 - OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x49D4) / 21600.0;
			double X = Adj * StreamsStream.Width;
			double Y = Adj * StreamsStream.Height;


			TPointF[] P = new TPointF[5];
			P[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - Y);
			P[3] = new TPointF(StreamsStream.Right - X, StreamsStream.Bottom);
			P[4] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			Unload(ref P, StreamsStream, OpenNoRecall);

			// 7 points = start + two cubic segments; P3[4] and P3[6] repeat the previous point, so
			// the second segment has a control point equal to each of its ends.
			TPointF[] P3 = new TPointF[7];
			P3[0] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - Y);
			P3[1] = new TPointF(StreamsStream.Right - X * 2 / 4, StreamsStream.Bottom - Y * 3 / 4);
			P3[2] = new TPointF(StreamsStream.Right - X * 3 / 4, StreamsStream.Bottom - Y * 7 / 8);
			P3[3] = new TPointF(StreamsStream.Right - X * 3 / 4, StreamsStream.Bottom - Y);
			// The first segment curves from the fold's top corner inward; the second ends on the
			// bottom edge at Right - X, closing the fold.
			P3[4] = P3[3];
			P3[5] = new TPointF(StreamsStream.Right - X, StreamsStream.Bottom);
			P3[6] = P3[5];
			Unload(ref P3, StreamsStream, OpenNoRecall);


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);
				// The darkened brush from SetFilePointer is disposed in the finally only when a
				// new one was created.
				if (TestReconnect(B != null))
				{
					TUIBrush SpaRoom2 = null;
					try
					{
						QueryProtocol.DrawAndFillBeziers(Framepen, SetFilePointer(B, ref SpaRoom2, -1), P3, true, TheRequestData);
					}
					finally
					{
						if (SpaRoom2 != null) SpaRoom2.Dispose();
						SpaRoom2 = null;
					}
				}
			}

			TUIRectangle Result = new TUIRectangle(StreamsStream.Left, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height - Y);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

        /// <summary>
        /// Draws a face: an ellipse outline, two darker elliptical eyes and a mouth curve. The
        /// mouth's curvature is Adj, derived from adjustValue and the height, and its sign picks
        /// which way the curve bends. The eyes and mouth are drawn only when TestReconnect, given
        /// whether a brush exists, returns true. Returns the ellipse's inner text rectangle;
        /// AsFound is not applied here.
        /// </summary>
        internal TUIRectangle ParseAliases()
		{
			// Adj is zero when adjustValue equals 0x4074, and grows linearly in height units on
			// either side of it, so the value decides both the direction and the depth of the
			// mouth curve.
			double Adj = (OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x43F8) - 0x4074) / 10000.0 * StreamsStream.Height;

			double W = StreamsStream.Width / 2;
			double H = StreamsStream.Height / 2;

			TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X, StreamsStream.Y, W, H);


			double mw = W * 2 / 17;
			double mh = H * 2 / 17;


			// The left eye is fixed at 9/31 of the width and 150/510 of the height, with radii
			// 2/17 of the half-width and half-height.
			TPointF[] Oval1 = BezierUtil.GetOval(StreamsStream.X + StreamsStream.Width * (9.0 / 31.0), StreamsStream.Y + StreamsStream.Height * (150.0 / 510.0), mw, mh);
			TPointF[] Oval2 = new TPointF[Oval1.Length];

			// The right eye mirrors the left one across the vertical center line: x becomes Left +
			// Right - x, and y is kept.
			for (int i = 0; i < Oval1.Length; i++)
				Oval2[i] = new TPointF(StreamsStream.Left + StreamsStream.Right - Oval1[i].X, Oval1[i].Y);


			Unload(ref Oval1, StreamsStream, OpenNoRecall);
			Unload(ref Oval2, StreamsStream, OpenNoRecall);

			double eyebrowcy = StreamsStream.Width / 4;
			// The mouth starts a quarter width in from one side; which side is chosen by the sign
			// of Adj.
			double eyebrowxl = Adj < 0 ? StreamsStream.Left + eyebrowcy : StreamsStream.Right - eyebrowcy;
			TPointF[] Mask = new TPointF[7];
			Mask[0] = new TPointF(eyebrowxl, StreamsStream.Top + StreamsStream.Height * 3 / 4);
		    // Negative Adj uses corner kinds 0 and 1, otherwise 2 and 3, so the mouth bends the
		    // opposite way.
		    int NebbiaLowKey = Adj < 0 ?	0 : 2;
			int NebbiaHighKey = Adj < 0 ?	1 : 3;
			BezierUtil.AddCorner(Mask, 1, StreamsStream.Width / 2 - eyebrowcy, Math.Abs(Adj), NebbiaLowKey);
			BezierUtil.AddCorner(Mask, 4, StreamsStream.Width / 2 - eyebrowcy, Math.Abs(Adj), NebbiaHighKey);
			// The first control point is set equal to the start point and the last control point
			// to the end point, which flattens the curve's ends.
			Mask[1] = Mask[0];
			Mask[Mask.Length - 2] = Mask[Mask.Length - 1];
			Unload(ref Mask, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
				// The mouth is drawn stroked and unfilled as an open curve (closed flag false).
				if (TestReconnect(B != null))
				{
					QueryProtocol.DrawAndFillBeziers(Framepen, null, Mask, false, TheRequestData);
                    TUIBrush SpaRoom2 = null;
					try
					{
						TUIBrush Transparent = SetFilePointer(B, ref SpaRoom2, -1);
						QueryProtocol.DrawAndFillBeziers(Framepen, Transparent, Oval1, true, TheRequestData);
						QueryProtocol.DrawAndFillBeziers(Framepen, Transparent, Oval2, true, TheRequestData);
					}
					finally
					{
						if (SpaRoom2 != null) SpaRoom2.Dispose();
						SpaRoom2 = null;
					}
				}
			}


			TUIRectangle rect = new TUIRectangle(
				StreamsStream.X + W / 3,
				StreamsStream.Y + H / 3,
				StreamsStream.Width - 2 * W / 3,
				StreamsStream.Height - 2 * H / 3);
			return rect;

        }
        #endregion

		#region Aliases

		/// <summary>
		/// Draws a ring: an outer ellipse with an inner ellipse removed. The ring thickness is
		/// adjustValue/21600 of each dimension, so AdjF is the inner radius as a fraction of the
		/// full size. Example: an adjust value of 5400 on a 200 x 100 shape gives AdjF = 0.25,
		/// inner radii 50 and 25, centered like the outer ellipse. Returns the outer ellipse's
		/// inner text rectangle.
		/// </summary>
		internal TUIRectangle MinimumMaximum()
		{
			double W = StreamsStream.Width / 2;
			double H = StreamsStream.Height / 2;

			double AdjF = 0.5 - OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) / 21600.0;
			double X1 = AdjF * StreamsStream.Width;
			double Y1 = AdjF * StreamsStream.Height;

			TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X, StreamsStream.Y, W, H);
			// Placed at center minus radius so both ellipses share the same center.
			TPointF[] Oval1 = BezierUtil.GetOval(StreamsStream.X + W - X1, StreamsStream.Y + H - Y1, X1, Y1);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				switch (TheRequestData)
				{
					// When building an inclusion clip the outer ellipse is added and the inner one
					// excluded, leaving a ring-shaped clip.
					case TClippingStyle.Include:
						QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
						QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval1, true, TClippingStyle.Exclude);
						break;
					// An exclusion clip request draws nothing for this shape.
					case TClippingStyle.Exclude:
						break;
					// Normal drawing: inside a saved state the inner ellipse is excluded from the
					// clip so the fill cannot cover the hole, the outer ellipse is drawn, and the
					// state is restored. The inner outline is then stroked with no fill after
					// restoring, because the exclusion would otherwise hide it.
					default:
						QueryProtocol.SaveState();
						try
						{
							QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval1, true, TClippingStyle.Exclude);
							QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
						}
						finally
						{
							QueryProtocol.RestoreState();
						}
						// Drawn after RestoreState so the exclusion clip no longer applies to this
						// outline.
						QueryProtocol.DrawAndFillBeziers(Framepen, null, Oval1, true, TheRequestData);

						break;
				}



			return new TUIRectangle(StreamsStream.X + W / 3, StreamsStream.Y + H / 3, StreamsStream.Width - 2 * W / 3, StreamsStream.Height - 2 * H / 3);
		}



		/// <summary>
		/// Draws a ring with a diagonal bar across its hole. The ring is drawn like the plain ring,
		/// and the bar is a four-point polygon between opposite sides of the outer ellipse. The
		/// default branch needs three saved-state passes: the ring fill with the hole excluded, the
		/// inner outline with the bar area excluded, and the bar clipped to the inside of the hole.
		/// Returns the outer ellipse's inner text rectangle.
		/// </summary>
		internal TUIRectangle CopySizeFrom()
		{
			double W = StreamsStream.Width / 2;
			double H = StreamsStream.Height / 2;


			// Here the thickness is adjustValue/21600 x 2 of each half dimension. Example: an
			// adjust value of 2160 gives AdjF = 0.2, so the inner radii are 0.8 of the outer ones.
			double AdjF = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x960) / 21600.0 * 2;
			double X1 = (1 - AdjF) * StreamsStream.Width / 2;
			double Y1 = (1 - AdjF) * StreamsStream.Height / 2;

			TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X, StreamsStream.Y, W, H);
			TPointF[] Oval1 = BezierUtil.GetOval(StreamsStream.X + W - X1, StreamsStream.Y + H - Y1, X1, Y1);

			// The bar corners are set in by two thirds of the ring thickness from the corners of
			// the shape.
			TPointF[] P = new TPointF[4];
			double XP = (W - X1) * 2 / 3;
			double YP = (H - Y1) * 2 / 3;

			P[0] = new TPointF(StreamsStream.Left + XP, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - YP);
			P[2] = new TPointF(StreamsStream.Right - XP, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left, StreamsStream.Top + YP);
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				switch (TheRequestData)
				{
					case TClippingStyle.Include:
						QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
						QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval1, true, TClippingStyle.Exclude);
						break;
					case TClippingStyle.Exclude:
						break;
					// Same ring fill as the plain ring, followed by the two extra passes for the
					// bar.
					default:
						QueryProtocol.SaveState();
						try
						{
							QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval1, true, TClippingStyle.Exclude);
							QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
						}
						finally
						{
							QueryProtocol.RestoreState();
						}
						// The inner outline is stroked with the bar polygon excluded, so the
						// outline shows only outside the bar.
						QueryProtocol.SaveState();
						try
						{
							QueryProtocol.DrawAndFillPolygon(Framepen, QueryProtocol.BrushesBlack, P, TClippingStyle.Exclude);
							QueryProtocol.DrawAndFillBeziers(Framepen, null, Oval1, true, TheRequestData);
						}
						finally
						{
							QueryProtocol.RestoreState();
						}
						// The bar is filled only where it lies inside the inner ellipse, so it
						// never covers the ring itself.
						QueryProtocol.SaveState();
						try
						{
							QueryProtocol.DrawAndFillBeziers(Framepen, QueryProtocol.BrushesBlack, Oval1, true, TClippingStyle.Include);
							QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);
						}
						finally
						{
							QueryProtocol.RestoreState();
						}
						break;

				}

			return new TUIRectangle(StreamsStream.X + W / 3, StreamsStream.Y + H / 3, StreamsStream.Width - 2 * W / 3, StreamsStream.Height - 2 * H / 3);
		}

		/// <summary>
		/// Draws a symmetric curved outline as one closed Bézier path of 25 points. The first 13
		/// points describe the left half, from the bottom center up to the top center; the loop
		/// mirrors them into points 13 to 24. The text area is the half-size box starting a quarter
		/// in from the left and an eighth down.
		/// </summary>
		internal TUIRectangle AddFile()
		{
			TPointF[] P = new TPointF[25];

			P[0] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Bottom);
			P[1] = P[0];
			P[2] = new TPointF(StreamsStream.Left + StreamsStream.Width / 40, StreamsStream.Top + StreamsStream.Height * 17 / 48);
			P[3] = P[2];
			P[4] = new TPointF(StreamsStream.Left , StreamsStream.Top + StreamsStream.Height * 13 / 48);
			P[5] = new TPointF(StreamsStream.Left + StreamsStream.Width * 0 / 80, StreamsStream.Top + StreamsStream.Height * 8 / 48);
			P[6] = new TPointF(StreamsStream.Left + StreamsStream.Width * 7 / 80, StreamsStream.Top + StreamsStream.Height * 3 / 48);
			P[7] = new TPointF(StreamsStream.Left + StreamsStream.Width * 14 / 80, StreamsStream.Top + StreamsStream.Height * (1.0 / 48.0));
			P[8] = new TPointF(StreamsStream.Left + StreamsStream.Width / 4, StreamsStream.Top);
			P[9] = new TPointF(StreamsStream.Left + StreamsStream.Width / 4, StreamsStream.Top);
			P[10] = new TPointF(StreamsStream.Left + StreamsStream.Width / 4, StreamsStream.Top);
			P[11] = new TPointF(StreamsStream.Left + StreamsStream.Width * 64 / 160, StreamsStream.Top);
			P[12] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Top + StreamsStream.Height * 5 / 48);

			// For i from 13 to 24, point i mirrors point 24 - i across the vertical center.
			// Example: P[13] mirrors P[11], and P[24] mirrors P[0], which lies on the center line
			// and so stays where it is.
			for (int i = (P.Length + 1) / 2; i < P.Length; i ++)
				P[i] = new TPointF(StreamsStream.Left + StreamsStream.Right - P[P.Length -1 - i].X, P[P.Length -1 - i].Y);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);


			TUIRectangle result = new TUIRectangle(StreamsStream.X + StreamsStream.Width / 4, StreamsStream.Y + StreamsStream.Height / 8, StreamsStream.Width / 2, StreamsStream.Height / 2);
			AsFound(ref result, StreamsStream, OpenNoRecall);
			return result;
		}

		/// <summary>
		/// Draws a fixed zigzag polygon of 11 vertices laid out on a 58 x 44 grid scaled to the
		/// shape, from the upper left down to the bottom-right corner. The text box is also placed
		/// from fixed fractions.
		/// </summary>
		internal TUIRectangle DoExecuteAsGet()
		{
			TPointF[] P = new TPointF[11];

			P[0] = new TPointF(StreamsStream.Left, StreamsStream.Top + StreamsStream.Height * 8.0 / 44.0);
			P[1] = new TPointF(StreamsStream.Left + StreamsStream.Width * 22.8 / 58, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Left + StreamsStream.Width * 34.5 / 58, StreamsStream.Top + StreamsStream.Height * 12.2 / 44);
			P[3] = new TPointF(StreamsStream.Left + StreamsStream.Width * 29.8 / 58, StreamsStream.Top + StreamsStream.Height * 13.9 / 44);
			P[4] = new TPointF(StreamsStream.Left + StreamsStream.Width * 44.5 / 58, StreamsStream.Top + StreamsStream.Height * 24.4 / 44);
			P[5] = new TPointF(StreamsStream.Left + StreamsStream.Width * 39.6 / 58, StreamsStream.Top + StreamsStream.Height * 26.1 / 44);
			P[6] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
			P[7] = new TPointF(StreamsStream.Left + StreamsStream.Width * 26.9 / 58, StreamsStream.Top + StreamsStream.Height * 30.2 / 44);
			P[8] = new TPointF(StreamsStream.Left + StreamsStream.Width * 32.6 / 58, StreamsStream.Top + StreamsStream.Height * 28.2 / 44);
			P[9] = new TPointF(StreamsStream.Left + StreamsStream.Width * 13.5 / 58, StreamsStream.Top + StreamsStream.Height * 19.6 / 44);
			P[10] = new TPointF(StreamsStream.Left + StreamsStream.Width * 20.3 / 58, StreamsStream.Top + StreamsStream.Height * 17 / 44);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle result = new TUIRectangle(StreamsStream.X + StreamsStream.Width * 13.0 / 32.0, StreamsStream.Y + StreamsStream.Height / 2.96, StreamsStream.Width * 0.245, StreamsStream.Height / 3.2);
			AsFound(ref result, StreamsStream, OpenNoRecall);
			return result;
		}

		/// <summary>
		/// Rotates each point of P by radians around (CenterX, CenterY) and writes the result into
		/// P2, which must be at least as long as P. MultX and MultY scale the cross terms by the
		/// aspect ratio, so the rotation happens in a shape-relative square space. Example: with a
		/// 200 x 100 shape, MultX = 0.5 and MultY = 2.
		/// </summary>
		private static void TypedCreate(TPointF[] P, ref TPointF[] P2, double CenterX, double CenterY, double radians, double MultX, double MultY)
		{
			double sin = Math.Sin(radians);
			double cos = Math.Cos(radians);

			for (int i = 0; i < P.Length; i++)
			{
				// Both lines use the original P values, so writing P2 never disturbs the input
				// being read.
				P2[i].X = CenterX + (P[i].X - CenterX) * cos - (P[i].Y - CenterY) * sin * MultY;
				P2[i].Y = CenterY + (P[i].X - CenterX) * sin * MultX + (P[i].Y - CenterY) * cos;
			}


		}

		/// <summary>
		/// Draws an ellipse in the center, inset by Adj of each dimension on every side, with eight
		/// triangular rays around it. The top ray is built directly and the other seven are copies
		/// rotated in 45-degree steps. Returns the inner ellipse's text rectangle.
		/// </summary>
		internal TUIRectangle Compound()
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) / 21600.0;

			// CX and CY are the radii of the central ellipse; GapX and GapY are the room left for
			// the rays.
			double CX = (0.5 - Adj) * StreamsStream.Width;
			double CY = (0.5 - Adj) * StreamsStream.Height;

			double GapX = Adj * StreamsStream.Width;
			double GapY = Adj * StreamsStream.Height;


            TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X + GapX, StreamsStream.Y + GapY, CX, CY);

			TPointF[] P = new TPointF[3];
			P[0] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Top);
			// The ray base lies four fifths of the way down the gap, so it stays clear of the
			// ellipse edge.
			P[1] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2 - CX / 4, StreamsStream.Top + GapY * 4 / 5);
			P[2] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2 + CX / 4, StreamsStream.Top + GapY * 4 / 5);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);

				TPointF[] P2 = new TPointF[3];
				// The ratios are zero on a degenerate side, so the rotation does not divide by
				// zero.
				double V1 = StreamsStream.Width > 0 ? StreamsStream.Height / StreamsStream.Width : 0;
				double V2 = StreamsStream.Height > 0 ? StreamsStream.Width / StreamsStream.Height : 0;
				// Starts at i = 1 because the unrotated ray was already drawn; i = 1..7 covers 45
				// to 315 degrees.
				for (int i = 1; i < 8; i++)
				{
					double radians = i * Math.PI / 4;
					TypedCreate(P, ref P2, StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Top + StreamsStream.Height / 2, radians, V1, V2);
					QueryProtocol.DrawAndFillPolygon(Framepen, B, P2, TheRequestData);
				}

			}
			return new TUIRectangle(StreamsStream.X + GapX + CX/3, StreamsStream.Y + GapY + CY/3, StreamsStream.Width - 2 * GapX - 2 * CX / 3, StreamsStream.Height - 2 * GapY - 2 * CY /3);
		}


        /// <summary>
        /// Draws a crescent as one closed Bézier path of 13 points: the outer arc spans the whole
        /// width and the inner arc reaches X1 = (1 - Adj) of the width. Points 7 to 12 are
        /// reflected around the x of P1[6] to form the inner arc. The text area sits between the
        /// outer edge and the inner arc, across the middle half of the height.
        /// </summary>
        internal TUIRectangle RegisterLocal()
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x2A30) / 21600.0;

			double X1 = (1 - Adj) * StreamsStream.Width;
			// The outer curve's horizontal radius is the full width, so with P1[0] at Left + width
			// the two outer corners span from the right edge to the left edge.
			double RoundRadius = StreamsStream.Width;
			double Y = StreamsStream.Height/2;

			TPointF[] P1 = new TPointF[13];
			P1[0] = new TPointF(StreamsStream.Left + RoundRadius, StreamsStream.Bottom);
			BezierUtil.AddCorner(P1, 1, RoundRadius, Y, 3);
			BezierUtil.AddCorner(P1, 4, RoundRadius, Y, 0);
			BezierUtil.AddCorner(P1, 7, X1, Y, 1);
			BezierUtil.AddCorner(P1, 10, X1, Y, 2);

			// P1[6] is the point where the outer arc ends; the reflection around it bends the
			// inner arc back towards the right.
			double Middle = P1[6].X;
			for (int i = 7; i < P1.Length; i++) P1[i].X = 2 * Middle - P1[i].X;
			Unload(ref P1, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P1, true, TheRequestData);


			TUIRectangle Result = new TUIRectangle(
				StreamsStream.X + RoundRadius / 6, 
				StreamsStream.Y + StreamsStream.Height / 4, 
				StreamsStream.Width - X1 - RoundRadius / 6, 
				StreamsStream.Height / 2);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

		#endregion

		#region BlockArrow

		/// <summary>
		/// Draws a quarter-ellipse arc spanning the shape, with its direction taken from the flips.
		/// When there is a brush, the wedge between the arc and the (Left, Bottom) corner is filled
		/// first. The arc is then stroked without arrows, and GuidParser.ParseElement receives the
		/// pen and the end coordinates. Returns the whole shape rectangle.
		/// </summary>
		internal TUIRectangle GetNextState()
        {
            double Top = OpenNoRecall.FlipV ? StreamsStream.Bottom : StreamsStream.Top;
            double Bottom = OpenNoRecall.FlipV ? StreamsStream.Top: StreamsStream.Bottom;
            double Left = OpenNoRecall.FlipH ? StreamsStream.Right : StreamsStream.Left;
            double Right = OpenNoRecall.FlipH ? StreamsStream.Left: StreamsStream.Right;


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				TPointF[] Arrow = new TPointF[4];
				// The fill outline is only allocated when a brush exists.
				TPointF[] Ink = B == null? null: new TPointF[7];

                // Example: no flips give Left <= Right and Bottom > Top, so Orient is 1. Flipping
                // horizontally only gives 0, vertically only gives 2, and both give 3.
                int Orient = 0;
                if (Left <= Right)
                {
                    if (Bottom > Top) Orient = 1;
                    else Orient = 2;
                }
                else
                {
                    if (Bottom > Top) Orient = 0;
                    else Orient = 3;

                }

                // The arc starts at (Left, Top) for orientations 1 and 3 and at (Right, Bottom)
                // otherwise, so it always runs between those two corners.
                if (Orient == 1 || Orient == 3)
                    Arrow[0] = new TPointF(Left, Top);
                else
                    Arrow[0] = new TPointF(Right, Bottom);

                BezierUtil.AddCorner(Arrow, 1, StreamsStream.Width, StreamsStream.Height, Orient);

				if (Ink != null) 
				{
					for (int i = 0; i < Arrow.Length; i ++)
						Ink[i] = Arrow[i];

					// The last three points all sit at (Left, Bottom), closing the wedge from the
					// arc's end to that corner and back to its start.
					Ink[Ink.Length - 3] = Ink[Ink.Length - 2] = Ink[Ink.Length - 1] = new TPointF(Left, Bottom);
					QueryProtocol.DrawAndFillBeziersWithoutArrows(null, B, new TPointF[][]{Ink}, new bool[]{true}, TheRequestData);
				}
				
				// Skipped without a pen, so a filled wedge with no outline is possible.
				if (Framepen != null)
				{
					QueryProtocol.DrawAndFillBeziersWithoutArrows(Framepen, null, new TPointF[][]{Arrow}, new bool[]{false}, TheRequestData);

					GuidParser.ParseElement(QueryProtocol, Framepen, Right, Top, Right, Bottom, Right, Top, Left, Top, TheRequestData);
				}
			}

			return StreamsStream;
        }

		#endregion

		#region Flowchart

		/// <summary>
		/// Draws a rounded rectangle like TestPassword, but the path starts at the top-right and
		/// runs counter-clockwise. The radius is adjustValue/10800 of half the shorter side, and
		/// the text area is inset by two thirds of the radius. No AsFound is applied.
		/// </summary>
		internal TUIRectangle TrySetValue2()
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0D60) / 10800.0;
			double Rad = Math.Min(StreamsStream.Width, StreamsStream.Height) / 2 * Adj;

            TPointF[] P = new TPointF[25];

			// The corner kinds 2, 1, 0, 3 match the counter-clockwise order of the edges.
			P[0] = new TPointF(StreamsStream.Right - Rad, StreamsStream.Y);
			BezierUtil.AddLineAndCorner(P, 1, Rad, 2, -(StreamsStream.Width - 2 * Rad), 0);
			BezierUtil.AddLineAndCorner(P, 7, Rad, 1, 0, StreamsStream.Height - 2 * Rad);
			BezierUtil.AddLineAndCorner(P, 13, Rad, 0, StreamsStream.Width - 2 * Rad, 0);
			BezierUtil.AddLineAndCorner(P, 19, Rad, 3, 0, -(StreamsStream.Height - 2 * Rad));


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);

			return new TUIRectangle(StreamsStream.X + Rad * 2.0 / 3.0, StreamsStream.Y + Rad * 2.0 / 3.0, StreamsStream.Width - 2 * Rad * 2.0 / 3.0, StreamsStream.Height - 2 * Rad * 2.0 / 3.0);

		}


		/// <summary>
		/// Appends three points that cut a callout pointer into the top edge (IsPublicAPI true) or
		/// the bottom edge (false). The two base points sit at 1/6 and 5/12 of the width when the
		/// tip x is in the left half, or at 7/12 and 5/6 otherwise; the tip itself is at (X + Adj,
		/// Y + Adj2). Example: width 120 with the tip at x offset 30 gives bases at X + 20 and X +
		/// 50.
		/// </summary>
		static internal void IsNullableType(List<TPointF> Points, TUIRectangle AnImage, double Adj, double Adj2, bool IsPublicAPI)
		{
			// The comparison uses Adj, an offset from AnImage.X, against half the width.
			double midX1 = Adj > AnImage.Width/2? AnImage.X + AnImage.Width * 7.0/12 : AnImage.X + AnImage.Width / 6;
			double midX2 = Adj > AnImage.Width/2? AnImage.X + AnImage.Width * 5.0/6 : AnImage.X + AnImage.Width * 5.0/12;
			// On the bottom edge the outline runs right to left, so the base points are swapped to
			// stay in path order.
			if (!IsPublicAPI) {double aux = midX1; midX1 = midX2; midX2 = aux;}
			
			double y = IsPublicAPI? AnImage.Y : AnImage.Bottom;
			BezierUtil.AddLine(Points, midX1, y);
			BezierUtil.AddLine(Points, AnImage.X + Adj, AnImage.Y + Adj2);
			BezierUtil.AddLine(Points, midX2, y);
		}


		/// <summary>
		/// The same pointer construction for the right edge (ScriptingField true) or the left edge
		/// (false): base points at 1/6 and 5/12 or 7/12 and 5/6 of the height, depending on which
		/// half the tip y is in.
		/// </summary>
		static internal void CreateRoot(List<TPointF> Points, TUIRectangle AnImage, double Adj, double Adj2, bool ScriptingField)
		{
			double midY1 = Adj2 > AnImage.Height/2? AnImage.Y + AnImage.Height * 7.0/12 : AnImage.Y + AnImage.Height / 6;
			double midY2 = Adj2 > AnImage.Height/2? AnImage.Y + AnImage.Height * 5.0/6 : AnImage.Y + AnImage.Height * 5.0/12;
			if (!ScriptingField) {double aux = midY1; midY1 = midY2; midY2 = aux;}
			
			double X = ScriptingField? AnImage.Right : AnImage.X;
			BezierUtil.AddLine(Points, X, midY1);
			BezierUtil.AddLine(Points, AnImage.X + Adj, AnImage.Y + Adj2);
			BezierUtil.AddLine(Points, X, midY2);
		}

		/// <summary>
		/// Classifies the tip point (X, Y), given relative to Rin's top-left, by which edge of Rin
		/// it should attach to. CatchUpError means it lies inside, so no pointer is drawn.
		/// Otherwise the two diagonals, scaled by the aspect a, split the outside into four
		/// regions. Example: Rin 200 x 100 with the tip at (100, -50) centers to (0, -100) with a =
		/// 2; 0 &gt;= 200 fails, 0 &gt;= -200 holds, so the result is Triggers, which ShouldBeTrue
		/// draws on the top edge.
		/// </summary>
		static internal ChildModel IsRelativeTime(TUIRectangle Rin, double X, double Y)
		{
			// A zero-height rectangle cannot give an aspect ratio, so only the sign of Y decides:
			// above gives Triggers, otherwise Services.
			if (Rin.Height == 0) 
			{
				if (Y < 0) return ChildModel.Triggers;
				return ChildModel.Services;
			}

			double a = Rin.Width / Rin.Height;

			// The inside test comes before centering, while X and Y are still relative to the
			// top-left corner.
			if (X >= 0 && X <= Rin.Width && Y >= 0 && Y <= Rin.Height) return ChildModel.CatchUpError;

			// After centering, X and Y are measured from the rectangle's center, which is what the
			// diagonal tests expect.
			X -= Rin.Width/2;
			Y -= Rin.Height/2;
			
			// X >= -Y x a puts the point on the right or lower side of the rising diagonal; the
			// second test then splits it along the falling diagonal.
			if (X >= -Y * a)
			{
				if (X >= Y * a) return ChildModel.Builders;
				return ChildModel.Services;
			}
  			else
			{
				if (X >= Y * a) return ChildModel.Triggers;
				return ChildModel.PoolSize;
			}

		}

        /// <summary>
        /// Draws a rectangular callout, with rounded corners when Renderers is true, whose pointer
        /// runs to the tip given by adjustValue and adjust2Value. The tip position is scaled from
        /// the width and height and mirrored by the flips. IsRelativeTime picks the edge, and the
        /// pointer points are inserted while the outline is walked clockwise from the top-left. The
        /// text area is inset by a third of the corner radius.
        /// </summary>
        internal TUIRectangle ShouldBeTrue(bool Renderers)
		{
			long Adj1Start = 1350;
			long Adj2Start = 25920;
			// The option is cast to int with unchecked, so a stored 32-bit negative value becomes
			// a negative offset and lets the tip sit left of or above the box.
			double Adj = unchecked((int)OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start)) * StreamsStream.Width/21600.0;
			double Adj2 = unchecked((int)OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, Adj2Start)) * StreamsStream.Height/21600.0;

			// Flips mirror the tip inside the box instead of transforming the finished points.
			if (OpenNoRecall.FlipH) Adj = StreamsStream.Width - Adj;
			if (OpenNoRecall.FlipV) Adj2 = StreamsStream.Height - Adj2;

			double Rad = 0;

			// The corner radius is a fixed 6848/21600 of half the shorter side; square callouts
			// keep Rad at 0.
			if (Renderers)
			{
				double Value3 = 6848.0 / 21600;
				Rad = Math.Min(StreamsStream.Width, StreamsStream.Height) / 2 * Value3;
			}

			// StreamsStream is passed as Rin while Adj and Adj2 are offsets from its top-left,
			// which matches the relative coordinates IsRelativeTime expects.
			ChildModel CustomInput = IsRelativeTime(StreamsStream, Adj, Adj2);

			List<TPointF> P1 = new List<TPointF>();

			// Each side is added only after its pointer check, so the pointer points land between
			// the previous corner and the next edge in path order.
			P1.Add(new TPointF(StreamsStream.X + Rad, StreamsStream.Y));
			if (CustomInput == ChildModel.Triggers) IsNullableType(P1, StreamsStream, Adj, Adj2, true);
			BezierUtil.AddLineAndCorner(P1, StreamsStream.Right, StreamsStream.Y, Rad, 1);
			if (CustomInput == ChildModel.Builders) CreateRoot(P1, StreamsStream, Adj, Adj2, true);
			BezierUtil.AddLineAndCorner(P1, StreamsStream.Right, StreamsStream.Bottom, Rad, 2);
			if (CustomInput == ChildModel.Services) IsNullableType(P1, StreamsStream, Adj, Adj2, false);
			BezierUtil.AddLineAndCorner(P1, StreamsStream.Left, StreamsStream.Bottom, Rad, 3);
			if (CustomInput == ChildModel.PoolSize) CreateRoot(P1, StreamsStream, Adj, Adj2, false);
			BezierUtil.AddLineAndCorner(P1, StreamsStream.X, StreamsStream.Y, Rad, 0);


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				TPointF[] Arr = P1.ToArray();
				QueryProtocol.DrawAndFillBeziers(Framepen, B, Arr, true, TheRequestData);
			}

			return new TUIRectangle(StreamsStream.X + Rad / 3, StreamsStream.Y + Rad /3, StreamsStream.Width - 2 * Rad / 3, StreamsStream.Height - 2 * Rad / 3);


        }
		
		/// <summary>
		/// Draws a block arrow pointing right, or pointing left when FindLast is true. Adj is where
		/// the head starts (default 16200, or 5400 mirrored when pointing left) and Adj2 is how far
		/// the shaft is inset from top and bottom. The text box covers the shaft and extends into
		/// the head by Adj2w, proportional to the shaft inset.
		/// </summary>
		internal TUIRectangle TestFindOne(bool FindLast)
		{
			long Adj1Start = FindLast? 5400: 16200;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Width /21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * StreamsStream.Height /21600.0;

			double WidthOffset = 0;
			// For a left arrow the head starts at Width - Adj from the left edge, and the text box
			// is pushed right by (AdjPos - Adj2w).
			if (FindLast)
			{
				WidthOffset = 1.0;
				Adj = StreamsStream.Width - Adj;
			}

			TPointF[] P = new TPointF[7];
            // FindLast XOR FlipH: a left arrow that is flipped horizontally points right again.
            IsCommandFor(ref P, 0, 1, StreamsStream, Adj, Adj2, FindLast ^ OpenNoRecall.FlipH);
			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double Adj2w = 0;
			double AdjPos = StreamsStream.Width - Adj;

			// Guards the division below; a zero-height arrow gets no head extension.
			if (StreamsStream.Height > 0)
				Adj2w = Adj2 * AdjPos/(StreamsStream.Height/2);

			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + WidthOffset * (AdjPos - Adj2w), StreamsStream.Top + Adj2, Adj + Adj2w , StreamsStream.Height - Adj2 * 2);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

		/// <summary>
		/// Writes the seven vertices of a horizontal block arrow into P starting at index Base,
		/// stepping by PtrMainType, which can be 1 or -1. FindLast mirrors the arrow to point left
		/// by swapping the left and right edges and negating Adj. Point order: shaft top at the
		/// tail, shaft top at the head base, head top corner, tip, head bottom corner, shaft bottom
		/// at the head base, shaft bottom at the tail.
		/// </summary>
		internal static void IsCommandFor(ref TPointF[] P, int Base, int PtrMainType, TUIRectangle InP, double Adj, double Adj2, bool FindLast)
		{
			double LT = FindLast? InP.Right : InP.Left;
			double RB = FindLast? InP.Left : InP.Right;
			double RT = InP.Top;
			double LB = InP.Bottom;

			// Negating Adj makes LT + Adj move left from the right edge when the arrow is
			// mirrored.
			if (FindLast) Adj = -Adj;

			// When Base equals P.Length and the step is -1, the first point would fall outside the
			// array, so it is skipped. GetNextSmaller relies on this to write the second arrow
			// downward from the last index.
			if (Base < P.Length) 
				P[Base] = new TPointF(LT, RT + Adj2);
			
            P[Base + PtrMainType] = new TPointF(LT + Adj, RT + Adj2);
            P[Base + 2 * PtrMainType] = new TPointF(LT + Adj, RT);
            P[Base + 3 * PtrMainType] = new TPointF(RB, RT + InP.Height / 2);
            P[Base + 4 * PtrMainType] = new TPointF(LT + Adj, LB);
            P[Base + 5 * PtrMainType] = new TPointF(LT + Adj, LB - Adj2);
            P[Base + 6 * PtrMainType] = new TPointF(LT, LB - Adj2);
		}

		/// <summary>
		/// The vertical counterpart of TestFindOne: draws a block arrow pointing down, or up when
		/// ActiveDocument is true. adjust2Value sets the shaft inset from the sides and adjustValue
		/// where the head starts. ActiveDocument XOR FlipV decides the final direction.
		/// </summary>
		internal TUIRectangle AddAssembly(bool ActiveDocument)
		{
			long Adj1Start = ActiveDocument? 5400: 16200;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * StreamsStream.Width /21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Height /21600.0;

			double HeightOffset = 0;
			if (ActiveDocument)
			{
				HeightOffset = 1.0;
				Adj2 = StreamsStream.Height - Adj2;
			}

			TPointF[] P = new TPointF[7];
            ScrollToHome(ref P, 0, 1, StreamsStream, Adj, Adj2, ActiveDocument ^ OpenNoRecall.FlipV);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);

			double Adj2w = 0;
			double AdjPos = StreamsStream.Height - Adj2;

			if (StreamsStream.Width > 0)
				Adj2w = Adj * AdjPos/(StreamsStream.Width/2);

			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Adj, StreamsStream.Top + HeightOffset * (AdjPos - Adj2w), StreamsStream.Width - Adj * 2, Adj2 + Adj2w);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}




        /// <summary>
        /// Writes the seven vertices of a vertical block arrow, like IsCommandFor with the axes
        /// swapped. FindLast swaps top and bottom and negates Adj2 so the arrow points up. The same
        /// Base and step rules apply, including skipping the first point when Base equals P.Length.
        /// </summary>
        internal static void ScrollToHome(ref TPointF[] P, int Base, int PtrMainType, TUIRectangle InP, double Adj, double Adj2, bool FindLast)
		{
			double LT = InP.Left;
			double RB = InP.Right;
			double RT = FindLast? InP.Bottom: InP.Top;
			double LB = FindLast? InP.Top: InP.Bottom;

			if (FindLast) Adj2 = -Adj2;

			if (Base < P.Length) 
				P[Base] = new TPointF(LT + Adj, RT);
			
			P[Base + PtrMainType] = new TPointF(LT + Adj, RT + Adj2);
            P[Base + 2 * PtrMainType] = new TPointF(LT, RT + Adj2);
            P[Base + 3 * PtrMainType] = new TPointF(LT + InP.Width / 2, LB);
            P[Base + 4 * PtrMainType] = new TPointF(RB, RT + Adj2);
            P[Base + 5 * PtrMainType] = new TPointF(RB - Adj, RT + Adj2);
            P[Base + 6 * PtrMainType] = new TPointF(RB - Adj, RT);

		}

		/// <summary>
		/// Draws a double arrow pointing left and right as one 12-point polygon, built from two
		/// half arrows sharing the center line. Adj is turned from a head length into the shaft's
		/// half length from the center. Example: width 200 with an adjust value of 5400 gives Adj3
		/// = 50 and Adj = 100 - 50 = 50.
		/// </summary>
		internal TUIRectangle GetNextSmaller()
		{
			long Adj1Start = 5400;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Width /21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * StreamsStream.Height /21600.0;


			TPointF[] P = new TPointF[12];

			double Adj3 = Adj;
			// Adj3 keeps the original head length for the text box computation below.
			Adj = StreamsStream.Width/2 - Adj;

			TUIRectangle hrect = new TUIRectangle(StreamsStream.X + StreamsStream.Width / 2, StreamsStream.Y, StreamsStream.Width / 2, StreamsStream.Height);
			IsCommandFor(ref P, 0,  1, hrect, Adj, Adj2, false);

			hrect.X = StreamsStream.X;
			// The left half is written from index 11 downward. Its last point lands on index 6,
			// overwriting the right half's last point with the same center-line coordinate.
			IsCommandFor(ref P, P.Length, -1, hrect, Adj, Adj2, true);
		
			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double Adj2w = 0;

			// The text box extends into each head in proportion to the shaft inset; a zero height
			// leaves it at the shaft.
			if (StreamsStream.Height > 0)
				Adj2w = Adj2 * Adj3/(StreamsStream.Height/2);

			return new TUIRectangle(StreamsStream.Left + (Adj3 - Adj2w), StreamsStream.Top + Adj2, Adj * 2 + (Adj2w ) * 2, StreamsStream.Height - Adj2 * 2);

		}

		/// <summary>
		/// The vertical version of GetNextSmaller: a double arrow pointing up and down as one
		/// 12-point polygon from two half arrows meeting at the horizontal center line.
		/// </summary>
		internal TUIRectangle AssertJObject()
		{
			long Adj1Start = 5400;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * StreamsStream.Width /21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, Adj1Start) * StreamsStream.Height /21600.0;

			
			TPointF[] P = new TPointF[12];

			double Adj3 = Adj2;
			Adj2 = StreamsStream.Height/2 - Adj2;

			TUIRectangle hrect = new TUIRectangle(StreamsStream.X, StreamsStream.Y + StreamsStream.Height / 2, StreamsStream.Width, StreamsStream.Height / 2);
            ScrollToHome(ref P, 0, 1, hrect, Adj, Adj2, false);

			hrect.Y = StreamsStream.Y;
			// The upper half is written from index 11 downward, mirroring the layout used for the
			// horizontal double arrow.
			ScrollToHome(ref P, P.Length, -1, hrect, Adj, Adj2, true);
		
			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double Adj2w = 0;

			if (StreamsStream.Width > 0)
				Adj2w = Adj * Adj3/(StreamsStream.Width/2);

            return new TUIRectangle(StreamsStream.Left + Adj, StreamsStream.Top + (Adj3 - Adj2w), StreamsStream.Width - Adj * 2, Adj2 * 2 + (Adj2w ) * 2);

		}


		/// <summary>
		/// Draws a four-way block arrow as a single 24-point polygon made of four six-point arrow
		/// segments: top (ScrollToHome from index 0), right (IsCommandFor from 6), bottom
		/// (ScrollToHome from 18 downward) and left (IsCommandFor from 24 downward, whose first
		/// point is skipped). Adjust values 1, 2 and 3 control the shaft width, the head width and
		/// the head length on both axes.
		/// </summary>
		internal TUIRectangle ApiAsync()
		{
			long AdjStart = 6480;
			long Adj2Start = 8640;
			long Adj3Start = 4320;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjStart) * StreamsStream.Width/21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjStart) * StreamsStream.Height/21600.0;

			double Adj3 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, Adj2Start) * StreamsStream.Width/21600.0;
			double Adj4 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, Adj2Start) * StreamsStream.Height/21600.0;

			double Adj5 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, Adj3Start) * StreamsStream.Height/21600.0;
			double Adj6 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, Adj3Start) * StreamsStream.Width/21600.0;

			double Width1 = StreamsStream.Width - 2 * Adj3;
			double Height1 = StreamsStream.Height - 2 * Adj4;
			double Height2 = StreamsStream.Height/2 - Adj5;
			double Width2 = StreamsStream.Width/2 - Adj6;

			// 24 slots: the four calls write overlapping ranges 0-6, 6-12, 18-12 and 23-18, so
			// neighbouring arrows share their joining vertex.
			TPointF[] P = new TPointF[24];

            TUIRectangle R = TUIRectangle.FromLTRB(
                StreamsStream.X + Adj, StreamsStream.Y,
                StreamsStream.Right - Adj, (StreamsStream.Top + StreamsStream.Bottom - Height1) / 2);

            // The top head sits in rectangle R, the strip above the horizontal shaft band, with
            // offsets measured from R's edges.
            ScrollToHome(ref P, 0, 1, R, Adj3 - Adj, Height2 - Height1 / 2, true);

			TUIRectangle R2 = TUIRectangle.FromLTRB(
				(StreamsStream.Left + StreamsStream.Right + Width1) / 2, StreamsStream.Y + Adj2 , StreamsStream.Right, StreamsStream.Bottom - Adj2);
			IsCommandFor(ref P, 6, 1, R2, Width2 - Width1 / 2, Adj4 - Adj2, false);

			// R is moved down to the band below the shaft for the bottom head, keeping its size.
			R.Y += (StreamsStream.Height + Height1) / 2;
            ScrollToHome(ref P, 18, -1, R, Adj3 - Adj, Height2 - Height1 / 2, false);
			
			R2.X -= (StreamsStream.Width + Width1) / 2;
			IsCommandFor(ref P, 24, -1, R2, Width2 - Width1 / 2, Adj4 - Adj2, true);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double Adj2w = 0;

			if (StreamsStream.Height > 0)
				Adj2w = (Adj - Adj) * Adj6/(StreamsStream.Height/2);

			return new TUIRectangle(StreamsStream.Left + (Adj6 - Adj2w), StreamsStream.Top + Adj4, Width2 * 2 + (Adj2w ) * 2, StreamsStream.Height - Adj4 * 2);
		}

		/// <summary>
		/// Draws a right-pointing block arrow with a V-shaped notch cut into its tail. The notch
		/// point P[7] is set inward by XDif, the distance the head's slant covers over the shaft
		/// height. FlipH mirrors both the arrow and the notch. The text area starts after the
		/// notch.
		/// </summary>
		internal TUIRectangle GetFolder()
		{
			long Adj1Start = 16200;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Width /21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * StreamsStream.Height /21600.0;


			TPointF[] P = new TPointF[8];
			IsCommandFor(ref P, 0, 1, StreamsStream, Adj, Adj2, OpenNoRecall.FlipH);

			double Length = StreamsStream.Width - Adj;
			double CenterX = OpenNoRecall.FlipH? StreamsStream.Right: StreamsStream.Left;
			// XDif = (shaft height) x (head length) / (shape height); the guard sets it to zero
			// for a zero-height shape.
			double XDif = (StreamsStream.Height - Adj2 * 2) * Length;
			if (StreamsStream.Height > 0) XDif /= StreamsStream.Height; else XDif = 0;
			double XDif2 = OpenNoRecall.FlipH? -XDif: XDif;
			// P[7] is the eighth vertex, between the tail's bottom and top corners, forming the
			// notch.
			P[7] = new TPointF(CenterX + XDif2, (StreamsStream.Top + StreamsStream.Bottom)/2);
			
			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double Adj2w = 0;

			if (StreamsStream.Height > 0)
				Adj2w = Adj2 * Length/(StreamsStream.Height/2);

			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + XDif, StreamsStream.Top + Adj2, Adj + Adj2w - XDif, StreamsStream.Height - Adj2 * 2);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
		}

		/// <summary>
		/// Draws a right-pointing block arrow whose body starts 5/32 of the width in, with two thin
		/// bars before it at 0..1/32 and 1/16..1/8 of the width, each as tall as the shaft. The
		/// bars are filled and outlined separately after the arrow.
		/// </summary>
		internal TUIRectangle CreateRule()
		{
			long Adj1Start = 16200;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Width /21600.0;
			double Adj2 = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * StreamsStream.Height /21600.0;

			// The arrow is built inside CrHack, a rectangle that starts Width2 further right, so
			// Adj is reduced by Width2 to keep the head at the same absolute place.
			double Width2 = StreamsStream.Width * 5 / 32;

			TPointF[] P = new TPointF[7];
			TUIRectangle CrHack = new TUIRectangle(StreamsStream.X + Width2, StreamsStream.Y ,StreamsStream.Width - Width2, StreamsStream.Height);
			IsCommandFor(ref P, 0, 1, CrHack, Adj - Width2, Adj2, false);

			// The bars go through AsFound rather than Unload because they are rectangles.
			TUIRectangle CrushDistance = new TUIRectangle(StreamsStream.X, StreamsStream.Y + Adj2, StreamsStream.Width / 32, StreamsStream.Height - 2 * Adj2);
			TUIRectangle CrushFormat = new TUIRectangle(StreamsStream.X + StreamsStream.Width / 16, StreamsStream.Y + Adj2, StreamsStream.Width / 16, StreamsStream.Height - 2 * Adj2);
			
			Unload(ref P, StreamsStream, OpenNoRecall);

			AsFound(ref CrushDistance, StreamsStream, OpenNoRecall);
			AsFound(ref CrushFormat, StreamsStream, OpenNoRecall);
			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);
				QueryProtocol.FillRectangle(B, CrushDistance);
				QueryProtocol.DrawRectangle(Framepen, CrushDistance.Left, CrushDistance.Top, CrushDistance.Width, CrushDistance.Height);
				QueryProtocol.FillRectangle(B, CrushFormat);
				QueryProtocol.DrawRectangle(Framepen, CrushFormat.Left, CrushFormat.Top, CrushFormat.Width, CrushFormat.Height);
			}
			double Adj2w = 0;

			if (StreamsStream.Height > 0)
			{
				double Length = StreamsStream.Width - Adj;
				Adj2w = Adj2 * Length/(StreamsStream.Height/2);
			}

			TUIRectangle Result = new TUIRectangle(StreamsStream.Left + Width2, StreamsStream.Top + Adj2, Adj + Adj2w - Width2, StreamsStream.Height - Adj2 * 2);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
			
		}

		/// <summary>
		/// Draws a pentagonal arrow: a rectangle whose right side is replaced by a point at
		/// mid-height, starting Adj from the left. The text area covers the body plus half of the
		/// point's length.
		/// </summary>
		internal TUIRectangle LogInternal()
		{
			long Adj1Start = 16200;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Width/21600.0;

			
			TPointF[] P = new TPointF[5];

			P[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Top + StreamsStream.Height/2);
			P[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom);
			P[4] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double LengthH = StreamsStream.Width - Adj;

			// Example: width 200 with Adj 150 gives LengthH = 50, so the text area is 175 wide.
			TUIRectangle Result = new TUIRectangle(StreamsStream.Left , StreamsStream.Top , StreamsStream.Width - LengthH/2, StreamsStream.Height);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
			
		}

		/// <summary>
		/// Draws a chevron: the pentagonal arrow with a notch P[5] cut into the left side, set in
		/// by the same depth as the point. The text area is sized as for the pentagonal arrow.
		/// </summary>
		internal TUIRectangle ParseFalse()
		{
			long Adj1Start = 16200;

			double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Adj1Start) * StreamsStream.Width /21600.0;

			
			TPointF[] P = new TPointF[6];

			P[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Top);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Top + StreamsStream.Height/2);
			P[3] = new TPointF(StreamsStream.Left + Adj, StreamsStream.Bottom);
			P[4] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			// The notch depth Width - Adj equals the point's length, so the two slants are
			// parallel.
			P[5] = new TPointF(StreamsStream.Right - Adj, StreamsStream.Top + StreamsStream.Height/2);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double LengthH = StreamsStream.Width - Adj;

			TUIRectangle Result = new TUIRectangle(StreamsStream.Left , StreamsStream.Top , StreamsStream.Width - LengthH/2, StreamsStream.Height);
			AsFound(ref Result, StreamsStream, OpenNoRecall);
			return Result;
			
		}
		
		/// <summary>
		/// Draws a star with 4 x Combine points as a polygon alternating between the outer ellipse
		/// (the shape's radii) and an inner ellipse with (0.5 - Adj) of each dimension as radii.
		/// Example: Combine 1 gives 8 vertices and a four-point star; outer points at 0, 90, 180
		/// and 270 degrees and inner points at 45, 135, 225 and 315. V is the default adjust value.
		/// </summary>
		internal TUIRectangle TestWriteByte(int Combine, int V)
		{
            double Adj = OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, V) / 21600.0;

			double CX = StreamsStream.Left + StreamsStream.Width / 2;
			double CY = StreamsStream.Top + StreamsStream.Height / 2;

			double RX1 = StreamsStream.Width / 2;
			double RY1 = StreamsStream.Height / 2;


			double RX2 = (0.5 - Adj) * StreamsStream.Width;
			double RY2 = (0.5 - Adj) * StreamsStream.Height;


			// Two vertices per point: outer at angle i x 90/Combine degrees, inner half a step
			// further.
			TPointF[] P = new TPointF[Combine * 8];
			for (int i = 0; i < Combine * 4; i++)
			{
				// The angle step is 90 degrees divided by Combine, so the star always has a
				// multiple of four points.
				double radians = Math.PI / 2 / Combine * i;
				P[i * 2] = new TPointF(CX + RX1 * Math.Cos(radians), CY + RY1 * Math.Sin(radians));
				radians += (Math.PI / 4) / Combine;
				P[i * 2 + 1] = new TPointF(CX + RX2 * Math.Cos(radians), CY + RY2 * Math.Sin(radians));
			}

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


		
			// The text box is inset by 1/6 + 2 x Adj/3 of each dimension, growing as the inner
			// radius shrinks.
			double Adj2w = 1.0 / 6 + 2 * Adj / 3;

            return new TUIRectangle(StreamsStream.X + StreamsStream.Width * Adj2w, StreamsStream.Y + StreamsStream.Height * Adj2w, StreamsStream.Width * (1 - 2 * Adj2w), StreamsStream.Height * (1 - 2 * Adj2w));
		}

		/// <summary>
		/// Draws a fixed five-point star as a ten-vertex polygon with proportions in thirteenths,
		/// eighths, seventeenths and thirty-firsts of the box. The text area is a band across the
		/// middle, 4/13 in from each side and starting 3/8 down.
		/// </summary>
		internal TUIRectangle LoadGuidStream()
		{
			TPointF[] P = new TPointF[10];
			
			double w = StreamsStream.Width;
			double h = StreamsStream.Height;
			double MidX = StreamsStream.Left + w / 2;

			P[0] = new TPointF(MidX, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right - w * 5 / 13, StreamsStream.Top + h * 3 / 8);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Top + h * 3 / 8);
			P[3] = new TPointF(StreamsStream.Left + w * 9 / 13, StreamsStream.Top + h * 5 / 8);
			P[4] = new TPointF(StreamsStream.Left + w * 25 / 31, StreamsStream.Bottom);
			P[5] = new TPointF(MidX, StreamsStream.Top + h * 14 / 17);
			P[6] = new TPointF(StreamsStream.Left + w * 6 / 31, StreamsStream.Bottom);
			P[7] = new TPointF(StreamsStream.Left + w * 4 / 13, StreamsStream.Top + h * 5 / 8);
			P[8] = new TPointF(StreamsStream.Left, StreamsStream.Top + h * 3 / 8);
			P[9] = new TPointF(StreamsStream.Left + w * 5 / 13, StreamsStream.Top + h * 3 / 8);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			double Adj2x = (4.0 / 13);
			double Adj2y = 3.0 / 8;

			return new TUIRectangle(StreamsStream.X + StreamsStream.Width * Adj2x, StreamsStream.Y + StreamsStream.Height * Adj2y, StreamsStream.Width * (1 - 2 * Adj2x), StreamsStream.Height * 0.4);
		}

		/// <summary>
		/// Draws a fixed jagged burst of 24 vertices laid out on a 44 x 38 grid scaled to the
		/// shape. The text area is taken from four of the vertices after Unload, so it follows the
		/// transformed points rather than the grid.
		/// </summary>
		internal TUIRectangle ResolveDbPath()
		{
			TPointF[] P = new TPointF[24];
			
			double w = StreamsStream.Width / 44.0;
			double h = StreamsStream.Height / 38.0;
			double x = StreamsStream.Left;
			double y = StreamsStream.Top;

			P[0] = new TPointF(x + 0.9 * w, y + 4 * h);
			P[1] = new TPointF(x + 15 * w, y + 11 * h);
			P[2] = new TPointF(x + 17 * w, y + 4 * h);
			P[3] = new TPointF(x + 22 * w, y + 10 * h);
			P[4] = new TPointF(x + 29.5 * w, y + 0 * h);
			P[5] = new TPointF(x + 28.9 * w, y + 9.4 * h);
			P[6] = new TPointF(x + 37.5 * w, y + 7.8 * h);
			P[7] = new TPointF(x + 34 * w, y + 12.9 * h);
			P[8] = new TPointF(x + 43 * w, y + 14.2 * h);
			P[9] = new TPointF(x + 36 * w, y + 18.5 * h);
			P[10] = new TPointF(x + 44 * w, y + 23.2 * h);
			P[11] = new TPointF(x + 34.4 * w, y + 22.6 * h);
			P[12] = new TPointF(x + 37 * w, y + 31.8 * h);
			P[13] = new TPointF(x + 28.5 * w, y + 25.4 * h);
			P[14] = new TPointF(x + 27 * w, y + 34.5 * h);
			P[15] = new TPointF(x + 21.4 * w, y + 26.2 * h);
			P[16] = new TPointF(x + 17.2 * w, y + 38 * h);
			P[17] = new TPointF(x + 15.8 * w, y + 27.5 * h);
			P[18] = new TPointF(x + 9.6 * w, y + 31 * h);
			P[19] = new TPointF(x + 11.5 * w, y + 24.5 * h);
			P[20] = new TPointF(x + 0.2 * w, y + 25.5 * h);
			P[21] = new TPointF(x + 7.5 * w, y + 20.5 * h);
			P[22] = new TPointF(x + 0 * w, y + 15 * h);
			P[23] = new TPointF(x + 9.4 * w, y + 13.4 * h);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			// Left from P[23], top from P[1], right from P[7], bottom from P[19]: inner vertices,
			// so the text stays inside the spikes.
			return TUIRectangle.FromLTRB(P[23].X, P[1].Y, P[7].X, P[19].Y);
		}


		/// <summary>
		/// A second fixed burst, 28 vertices on the same 44 x 38 grid; its text area is also read
		/// from transformed vertices.
		/// </summary>
		internal TUIRectangle BlockCopyChars()
		{
			TPointF[] P = new TPointF[28];
			
			double w = StreamsStream.Width / 44.0;
			double h = StreamsStream.Height / 38.0;
			double x = StreamsStream.Left;
			double y = StreamsStream.Top;

			P[0] = new TPointF(x, y + 22.5 * h);
			P[1] = new TPointF(x + 8 * w, y + 20.2 * h);
			P[2] = new TPointF(x + 2.4 * w, y + 14.4 * h);
			P[3] = new TPointF(x + 11 * w, y + 13.8 * h);
			P[4] = new TPointF(x + 9.1 * w, y + 6.2 * h);
			P[5] = new TPointF(x + 17.3 * w, y + 11.2 * h);
			P[6] = new TPointF(x + 19.8 * w, y + 3.2 * h);
			P[7] = new TPointF(x + 23.4 * w, y + 7.5 * h);
			P[8] = new TPointF(x + 30 * w, y + 0 * h);
			P[9] = new TPointF(x + 29.7 * w, y + 10 * h);
			P[10] = new TPointF(x + 36.6 * w, y + 5.5 * h);
			P[11] = new TPointF(x + 33.5 * w, y + 11.4 * h);
			P[12] = new TPointF(x + 44 * w, y + 11.6 * h);
			P[13] = new TPointF(x + 34.5 * w, y + 16.4 * h);
			P[14] = new TPointF(x + 37.2 * w, y + 19.8 * h);
			P[15] = new TPointF(x + 33.5 * w, y + 21.5 * h);
			P[16] = new TPointF(x + 38.5 * w, y + 27.5 * h);
			P[17] = new TPointF(x + 29.9 * w, y + 25 * h);
			P[18] = new TPointF(x + 30.5 * w, y + 30.5 * h);
			P[19] = new TPointF(x + 24.9 * w, y + 28 * h);
			P[20] = new TPointF(x + 23.6 * w, y + 33 * h);
			P[21] = new TPointF(x + 20 * w, y + 30.5 * h);
			P[22] = new TPointF(x + 17.6 * w, y + 34.6 * h);
			P[23] = new TPointF(x + 15.2 * w, y + 31.8 * h);
			P[24] = new TPointF(x + 10 * w, y + 38 * h);
			P[25] = new TPointF(x + 9.8 * w, y + 32 * h);
			P[26] = new TPointF(x + 1.5 * w, y + 31.2 * h);
			P[27] = new TPointF(x + 6.6 * w, y + 27 * h);

			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			// Left from P[3], top from P[5], right from P[17], bottom from P[19].
			return TUIRectangle.FromLTRB(P[3].X, P[5].Y, P[17].X, P[19].Y);
		}

		/// <summary>
		/// Draws a rectangle with half-elliptical ends: corners with horizontal radius Width/8 and
		/// vertical radius Height/2, so the straight side segments have zero length. Same 25-point
		/// layout as TestPassword. The text area is inset by a third of each radius.
		/// </summary>
		internal TUIRectangle GetTeamMembers()
		{
			double GapX = StreamsStream.Width / 8;
			double GapY = StreamsStream.Height / 2;

			TPointF[] P = new TPointF[25];
			P[0] = new TPointF(StreamsStream.X + GapX, StreamsStream.Y);
			BezierUtil.AddLineAndCorner(P, 1, GapX, GapY, 1, StreamsStream.Width - GapX * 2, 0);
			BezierUtil.AddLineAndCorner(P, 7, GapX, GapY, 2, 0, StreamsStream.Height - 2 * GapY);
			BezierUtil.AddLineAndCorner(P, 13, GapX, GapY, 3, -(StreamsStream.Width - 2 * GapX), 0);
			BezierUtil.AddLineAndCorner(P, 19, GapX, GapY, 0, 0, -(StreamsStream.Height - 2 * GapY));


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);


			return new TUIRectangle(StreamsStream.X + GapX / 3, StreamsStream.Y + GapY / 3, StreamsStream.Width - 2 * GapX/3, StreamsStream.Height - 2 * GapY / 3);
		}


		/// <summary>
		/// Draws a quadrilateral whose top edge slopes up from a fifth of the height on the left to
		/// the top-right corner. The text area is the part below that fifth.
		/// </summary>
		internal TUIRectangle InitKeyAsync()
		{
			TPointF[] P = new TPointF[4];

			P[0] = new TPointF(StreamsStream.X, StreamsStream.Y + StreamsStream.Height / 5.0);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Y);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle rect = new TUIRectangle(StreamsStream.X, StreamsStream.Y + StreamsStream.Height / 5.0, StreamsStream.Width, StreamsStream.Height * 4.0/5.0);
			AsFound(ref rect, StreamsStream, OpenNoRecall);
			return rect;

		}


		/// <summary>
		/// Draws a rectangle with its top-left corner cut off diagonally, a fifth of each
		/// dimension. The text area starts below the cut.
		/// </summary>
		internal TUIRectangle ToEventInfo()
		{
			TPointF[] P = new TPointF[5];

			P[0] = new TPointF(StreamsStream.X, StreamsStream.Y + StreamsStream.Height / 5.0);
			P[1] = new TPointF(StreamsStream.Left + StreamsStream.Width / 5.0, StreamsStream.Y);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			P[3] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
			P[4] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle rect = new TUIRectangle(StreamsStream.X, StreamsStream.Y + StreamsStream.Height / 5.0, StreamsStream.Width, StreamsStream.Height * 4.0/5.0);
			AsFound(ref rect, StreamsStream, OpenNoRecall);
			return rect;

		}

		/// <summary>
		/// Draws an ellipse and, when there is a pen and TestReconnect with whether a brush exists
		/// returns true, two diagonal lines crossing at the center. The line ends are the points on
		/// the ellipse at 45 degrees, placed with the radius times cos and sin of 45 degrees.
		/// </summary>
		internal TUIRectangle CastNegation()
		{
			double W = StreamsStream.Width / 2;
			double H = StreamsStream.Height / 2;

            TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X, StreamsStream.Y, W, H);


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
				if (TestReconnect(B != null) && Framepen != null)
				{
					// distx is the horizontal gap between the bounding box edge and the ellipse at
					// 45 degrees: W - W x cos(45 degrees), about 0.29 W.
					double distx = W * Math.Cos(Math.PI/4);
					distx = W - distx;
					double disty = H * Math.Sin(Math.PI/4);
					disty = H - disty;
					QueryProtocol.DrawLine(Framepen, StreamsStream.Left + distx, StreamsStream.Top + disty, StreamsStream.Right - distx, StreamsStream.Bottom - disty);
					QueryProtocol.DrawLine(Framepen, StreamsStream.Right - distx, StreamsStream.Top + disty, StreamsStream.Left + distx, StreamsStream.Bottom - disty);
				}
			}
			return new TUIRectangle(StreamsStream.X + W / 3, StreamsStream.Y + H / 3, StreamsStream.Width - 2 * W / 3, StreamsStream.Height - 2 * H / 3);
		}

		/// <summary>
		/// Draws an ellipse with a vertical and a horizontal line through its center, under the
		/// same pen and TestReconnect conditions as the diagonal version.
		/// </summary>
		internal TUIRectangle AddAssignment()
		{
			double W = StreamsStream.Width / 2;
			double H = StreamsStream.Height / 2;

			TPointF[] Oval = BezierUtil.GetOval(StreamsStream.X, StreamsStream.Y, W, H);


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillBeziers(Framepen, B, Oval, true, TheRequestData);
				if (TestReconnect(B != null) && Framepen != null)
				{
					QueryProtocol.DrawLine(Framepen, StreamsStream.Left + W, StreamsStream.Top, StreamsStream.Left + W, StreamsStream.Bottom);
					QueryProtocol.DrawLine(Framepen, StreamsStream.Left, StreamsStream.Top + H, StreamsStream.Right, StreamsStream.Top + H);
				}
			}
			return new TUIRectangle(StreamsStream.X + W / 3, StreamsStream.Y + H / 3, StreamsStream.Width - 2 * W / 3, StreamsStream.Height - 2 * H / 3);
		}

		/// <summary>
		/// Draws two triangles meeting at the center, using a self-crossing four-point polygon:
		/// top-left, bottom-right, bottom-left, top-right. The text area is the central half-size
		/// box.
		/// </summary>
		internal TUIRectangle CreateLayout()
		{
			TPointF[] P = new TPointF[4];

			P[0] = new TPointF(StreamsStream.Left, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Bottom);
			P[2] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Right, StreamsStream.Top);
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle rect = new TUIRectangle(StreamsStream.X + StreamsStream.Width / 4, StreamsStream.Top + StreamsStream.Height / 4, StreamsStream.Width / 2, StreamsStream.Height / 2);
			AsFound(ref rect, StreamsStream, OpenNoRecall);
			return rect;

		}


		/// <summary>
		/// Draws a diamond and, under the usual pen and TestReconnect conditions, a horizontal line
		/// through its middle.
		/// </summary>
		internal TUIRectangle PutValue()
		{
			TPointF[] P = new TPointF[4];

			double HalfW = StreamsStream.Width / 2;
			double HalfH = StreamsStream.Height / 2;

			P[0] = new TPointF(StreamsStream.Left + HalfW, StreamsStream.Top);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Top + HalfH);
			P[2] = new TPointF(StreamsStream.Left + HalfW, StreamsStream.Bottom);
			P[3] = new TPointF(StreamsStream.Left, StreamsStream.Top + HalfH);
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);
				if (TestReconnect(B != null) && Framepen != null)
					QueryProtocol.DrawLine(Framepen, StreamsStream.Left, StreamsStream.Top + HalfH, StreamsStream.Right, StreamsStream.Top + HalfH);	
			}

			TUIRectangle rect = new TUIRectangle(StreamsStream.X + StreamsStream.Width / 4, StreamsStream.Top + StreamsStream.Height / 4, StreamsStream.Width / 2, StreamsStream.Height / 2);
			AsFound(ref rect, StreamsStream, OpenNoRecall);
			return rect;

		}

        /// <summary>
        /// Draws a downward-pointing triangle: apex at the bottom center, because ExcludeTypes with
        /// Marker true inverts the vertical flip and Adj is half the width. The text area is a band
        /// in the top third.
        /// </summary>
        internal TUIRectangle Enqueue()
        {
            double Adj = StreamsStream.Width *0.5;
            ExcludeTypes(Adj, true);

            TUIRectangle Result = new TUIRectangle(StreamsStream.Left + StreamsStream.Width / 3.65, StreamsStream.Top, StreamsStream.Width * (1 - 2 / 3.65), StreamsStream.Height * 1.0 / 3.0);
            AsFound(ref Result, StreamsStream, OpenNoRecall);
            return Result;
        }

        /// <summary>
        /// Draws an outline with a rounded left end and a rounded notch on the right, using the
        /// 25-point rounded rectangle layout with radii Width/6 and Height/2. Points 4 to 13,
        /// covering the right-hand corners, are reflected around P[3].X so the right side curves
        /// inward.
        /// </summary>
        internal TUIRectangle SetAliases()
		{
			double W = StreamsStream.Width /6;
			double H = StreamsStream.Height/2;

			TPointF[] P = new TPointF[25];
			P[0] = new TPointF(StreamsStream.X + W, StreamsStream.Y);
			BezierUtil.AddLineAndCorner(P, 1, W, H, 1, StreamsStream.Width - W, 0);
			BezierUtil.AddLineAndCorner(P, 7, W, H, 2, 0, StreamsStream.Height - 2 * H);
			BezierUtil.AddLineAndCorner(P, 13, W, H, 3, -(StreamsStream.Width - W), 0);
			BezierUtil.AddLineAndCorner(P, 19, W, H, 0, 0, -(StreamsStream.Height - 2 * H));

			// P[3] lies on the right-hand line before its corner, so the reflection turns the
			// right bulge into a concave curve.
			double MidX = P[3].X;
			for (int i = 4; i < 14; i ++) P[i].X = 2*MidX - P[i].X;

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);
			

			return new TUIRectangle(StreamsStream.X + W / 3, StreamsStream.Y + H / 3, StreamsStream.Width - 4 * W / 3, StreamsStream.Height - 2 * H / 3);
		}

        /// <summary>
        /// Draws a shape with a flat left side and a half-ellipse on the right: the first 13 points
        /// are the top line and right corners, and the remaining points repeat corners to give
        /// straight cubic segments back to the start. The text area avoids the right third of the
        /// curve.
        /// </summary>
        internal TUIRectangle GetEpoch()
		{
			double W = StreamsStream.Width /2;
			double H = StreamsStream.Height/2;

			TPointF[] P = new TPointF[19];
			P[0] = new TPointF(StreamsStream.X, StreamsStream.Y);
			BezierUtil.AddLineAndCorner(P, 1, W, H, 1, StreamsStream.Width - W, 0);
			BezierUtil.AddLineAndCorner(P, 7, W, H, 2, 0, StreamsStream.Height - 2 * H);
			
			// Repeated points make each straight edge a degenerate cubic segment, which keeps the
			// path in whole groups of three after the start point.
			P[13] = P[12];
			P[14] = new TPointF(StreamsStream.Left, StreamsStream.Bottom);
			P[15] = P[14];
			P[16] = P[15];
			P[17] = P[0];
			P[18] = P[0];




			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);
			

			return new TUIRectangle(StreamsStream.X, StreamsStream.Y + H / 3, StreamsStream.Width - W / 3, StreamsStream.Height - 2 * H / 3);
		}

		/// <summary>
		/// Draws a shape with a rounded right end and a pointed left side reaching the left edge at
		/// mid-height. Like the flat-left version, straight edges are written as repeated points.
		/// The text area runs from Side to before the right curve.
		/// </summary>
		internal TUIRectangle OnEndWrite()
		{
			double W = StreamsStream.Width /6;
			double H = StreamsStream.Height/2;
			double Side = StreamsStream.Width/6;

			TPointF[] P = new TPointF[22];
			P[0] = new TPointF(StreamsStream.X + Side, StreamsStream.Y);
			BezierUtil.AddLineAndCorner(P, 1, W, H, 1, StreamsStream.Width - W - Side, 0);
			BezierUtil.AddLineAndCorner(P, 7, W, H, 2, 0, StreamsStream.Height - 2 * H);

			P[13] = P[12];
			P[14] = new TPointF(StreamsStream.Left + Side, StreamsStream.Bottom);
			P[15] = P[14];
			P[16] = P[15];
			P[17] = new TPointF(StreamsStream.Left, StreamsStream.Top + StreamsStream.Height / 2);
			P[18] = P[17];
			P[19] = P[17];
			P[20] = P[0];
			P[21] = P[0];

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillBeziers(Framepen, B, P, true, TheRequestData);
			

			return new TUIRectangle(StreamsStream.X + Side, StreamsStream.Y, StreamsStream.Width - W - Side, StreamsStream.Height);
		}


		/// <summary>
		/// Draws a pentagon: a rectangle whose bottom comes to a point at the center, a fifth of
		/// the height deep. The text area is the rectangular top four fifths.
		/// </summary>
		internal TUIRectangle DeleteJob()
		{
			TPointF[] P = new TPointF[5];

			P[0] = new TPointF(StreamsStream.X, StreamsStream.Y);
			P[1] = new TPointF(StreamsStream.Right, StreamsStream.Y);
			P[2] = new TPointF(StreamsStream.Right, StreamsStream.Bottom - StreamsStream.Height / 5);
			P[3] = new TPointF(StreamsStream.Left + StreamsStream.Width / 2, StreamsStream.Bottom);
			P[4] = new TPointF(StreamsStream.Left, StreamsStream.Bottom - StreamsStream.Height / 5);
			Unload(ref P, StreamsStream, OpenNoRecall);

			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
				QueryProtocol.DrawAndFillPolygon(Framepen, B, P, TheRequestData);


			TUIRectangle rect = new TUIRectangle(StreamsStream.X, StreamsStream.Y, StreamsStream.Width, StreamsStream.Height * 4.0/5.0);
			AsFound(ref rect, StreamsStream, OpenNoRecall);
			return rect;

		}

		#endregion

		#region Basic Shapes

		/// <summary>
		/// Draws a rectangle with two vertical lines set in 5/41 of the width from each side. The
		/// fill follows the clipping mode; the outline and lines are drawn only with a pen, no
		/// clipping and TestReconnect with whether the fill happened returning true. The text area
		/// is the central 31/41 of the width.
		/// </summary>
		internal TUIRectangle FillProperties()
		{
            bool Filled = false;

			using (TUIBrush B = TestMapField())
				if (B != null)
				{
					QueryProtocol.FillRectangle(B, StreamsStream, TheRequestData);
					Filled = true;
				}

			// Filled is passed to TestReconnect, so the fill result can decide whether the detail
			// lines are drawn.
			using (TUIPen Framepen = MatchTags())
				if (Framepen != null && TheRequestData == TClippingStyle.None && TestReconnect(Filled))
				{
					//Draw a rectangle with two vertical lines
					QueryProtocol.DrawRectangle(Framepen, StreamsStream.X, StreamsStream.Y, StreamsStream.Width, StreamsStream.Height);
					QueryProtocol.DrawLine(Framepen, StreamsStream.X + StreamsStream.Width * 5/41, StreamsStream.Top, StreamsStream.Left + StreamsStream.Width* 5/41, StreamsStream.Bottom);
					QueryProtocol.DrawLine(Framepen, StreamsStream.Right - StreamsStream.Width * 5/41, StreamsStream.Top, StreamsStream.Right - StreamsStream.Width* 5/41, StreamsStream.Bottom);
				}
			TUIRectangle Result = new TUIRectangle(StreamsStream.X + StreamsStream.Width * 5/41, StreamsStream.Y, StreamsStream.Width * (31.0 / 41), StreamsStream.Height);
			AsFound(ref Result, StreamsStream, OpenNoRecall);	
			return Result;

		}

		/// <summary>
		/// Draws a rectangle with one vertical line a fifth in from the left and one horizontal
		/// line a fifth down, under the same conditions as above. The text area is the lower-right
		/// part beyond those lines.
		/// </summary>
		internal TUIRectangle GetFullTree()
		{
            bool Filled = false;

			using (TUIBrush B = TestMapField())
				if (B != null)
				{
					QueryProtocol.FillRectangle(B, StreamsStream, TheRequestData);
					Filled = true;
				}


			using (TUIPen Framepen = MatchTags())
				if (Framepen != null && TheRequestData == TClippingStyle.None && TestReconnect(Filled))
				{
					QueryProtocol.DrawRectangle(Framepen, StreamsStream.X, StreamsStream.Y, StreamsStream.Width, StreamsStream.Height);
					QueryProtocol.DrawLine(Framepen, StreamsStream.X + StreamsStream.Width / 5, StreamsStream.Top, StreamsStream.Left + StreamsStream.Width / 5, StreamsStream.Bottom);
					QueryProtocol.DrawLine(Framepen, StreamsStream.Left, StreamsStream.Top + StreamsStream.Height / 5, StreamsStream.Right, StreamsStream.Top + StreamsStream.Height / 5);
				
				}
			TUIRectangle Result = new TUIRectangle(StreamsStream.X + StreamsStream.Width / 5, StreamsStream.Y + StreamsStream.Height / 5, StreamsStream.Width * 4.0 / 5, StreamsStream.Height * 4.0 / 5);
			AsFound(ref Result, StreamsStream, OpenNoRecall);	
			return Result;

		}

		#endregion

		#region Custom paths

		/// <summary>
		/// Splits freeform points into paths using the pSegmentInfo byte array. After a 6-byte
		/// header each two-byte entry is one segment record. VerifyAccess consumes records until an
		/// end record, and paths without points are dropped. Returns null when the shape has no
		/// segment info, and the caller then draws nothing.
		/// </summary>
		private static TFreeformPath[] GetHashFor(TPointF[] Points, TShapeProperties ShapeProps)
		{
			byte[] Segments = ShapeProps.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (Segments == null) return null;

			// Records start after the 6-byte header; PointIndex is shared across all calls so each
			// record consumes the next points.
			int Pos = 6;
			int PointIndex = 0;
			List<TFreeformPath> Result = new List<TFreeformPath>();
			for (; Pos < Segments.Length; Pos += 2)
			{
				// VerifyAccess leaves Pos on the end record it stopped at, and the loop's += 2
				// steps past it to the next group.
				TFreeformPath Path = VerifyAccess(Points, Segments, ref Pos, ref PointIndex);
				if (Path.HasPoints()) Result.Add(Path);
			}
			return Result.ToArray();
		}

		/// <summary>
		/// Builds one TFreeformPath from consecutive segment records until an end record or the
		/// data runs out. Escape records are handled by SetNavigator; all other records by
		/// ForceSpace. An open path left when the data ends is kept as unclosed. If any record
		/// fails its checks, a TFreeformPath built with (false, false) is returned instead of the
		/// (true, true) path used for success.
		/// </summary>
		private static TFreeformPath VerifyAccess(TPointF[] Points, byte[] Segments, ref int Pos, ref int PointIndex)
		{
			TFreeformPath Result = new TFreeformPath(true, true);
			List<TPointF> Current = new List<TPointF>();
			List<TPointF[]> Paths = new List<TPointF[]>();
			List<bool> Closed = new List<bool>();
			bool Finished = false;
			int StartIndex = PointIndex;

			while (Pos < Segments.Length && !Finished)
			{
				byte Lo = Segments[Pos];
				byte Hi = Segments[Pos + 1];
				// The top three bits of the high byte are the segment type and the remaining 13
				// bits with the low byte are a repeat count. Example: Hi 0x20 and Lo 0x03 give
				// type 1 and count 3.
				BlackBranchVal SegmentType = (BlackBranchVal)(Hi >> 5);
				int Count = (Hi & 31) << 8 | Lo;

				// Escape records use a different layout (see SetNavigator), so they are not passed
				// through the counted loop.
				if (SegmentType == BlackBranchVal.Framesize)
					SetNavigator(Points, Current, Lo, Hi, ref PointIndex, StartIndex, ref Result);
				else if (!ForceSpace(Points, ref PointIndex, Paths, Closed, ref Current, SegmentType, Count, ref Result, out Finished))
					return new TFreeformPath(false, false);

				// Pos is not advanced past the end record, leaving that step to the caller's loop.
				if (!Finished) Pos += 2;
			}

			// Points still pending when the records run out form one more path, recorded as not
			// closed.
			if (Current.Count > 0)
			{
				Paths.Add(Current.ToArray());
				Closed.Add(false);
			}

			Result.Paths = Paths.ToArray();
			Result.Closed = Closed.ToArray();
			return Result;
		}

		/// <summary>
		/// Applies one segment record Count times (zero counts as one). Straight segments become a
		/// cubic with the previous point as the first control point and the target twice. Curve
		/// segments take the next three points. A single-point record adds the next point as is.
		/// The close record ends the current path as closed, and the end record ends it as open and
		/// sets Finished. Any index out of range, a missing previous point or an unknown type
		/// returns false.
		/// </summary>
		private static bool ForceSpace(TPointF[] Points, ref int PointIndex, List<TPointF[]> Paths, List<bool> Closed, ref List<TPointF> Current, BlackBranchVal SegmentType, int Count, ref TFreeformPath Path, out bool Finished)
		{
			Finished = false;
			// A count of zero still applies the record once.
			if (Count == 0) Count = 1;

			for (int i = 0; i < Count; i++)
			{
				switch (SegmentType)
				{
					case BlackBranchVal.Framesize:
						break;

					case BlackBranchVal.ArithmeticMask:
						if (PointIndex < 1 || PointIndex >= Points.Length) return false;
						if (Current.Count < 1) return false;
						// Repeating the last point and then the target twice makes a straight line
						// in cubic form, keeping the path in groups of three points.
						Current.Add(Current[Current.Count - 1]);
						Current.Add(Points[PointIndex]);
						Current.Add(Points[PointIndex]);
						PointIndex++;
						break;

					// A curve record needs three more points: two control points and the end
					// point.
					case BlackBranchVal.NotEqualValues:
						if (PointIndex < 1 || PointIndex + 2 >= Points.Length) return false;
						Current.Add(Points[PointIndex]);
						Current.Add(Points[PointIndex + 1]);
						Current.Add(Points[PointIndex + 2]);
						PointIndex += 3;
						break;

					// Adds one point without connecting triples; only the bounds are checked.
					case BlackBranchVal.StdErr:
						if (PointIndex >= Points.Length) return false;
						Current.Add(Points[PointIndex]);
						PointIndex++;
						break;

					// A close record with no pending points records nothing, so closing twice does
					// not add empty paths.
					case BlackBranchVal.AspectCheckbox:
						if (Current.Count > 0)
						{
							Paths.Add(Current.ToArray());
							Current = new List<TPointF>();
							Closed.Add(true);
						}
						break;

					// Finished stops the caller's loop; the pending points are stored as an open
					// path.
					case BlackBranchVal.Reserved2:
						Finished = true;
						if (Current.Count > 0)
						{
							Paths.Add(Current.ToArray());
							Closed.Add(false);
							Current = new List<TPointF>();
						}
						break;

					// Unknown segment types reject the whole path.
					default:
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Handles an escape record: the low five bits of Hi give the escape code and Lo gives a
		/// count. The two arc escape pairs consume four points per arc, in one direction or the
		/// other. Example: Lo 8 draws two arcs from eight points. Two codes clear the path's fill
		/// or stroke flag. One code copies points from the start of the array, and any other code
		/// just skips Count points.
		/// </summary>
		private static bool SetNavigator(TPointF[] Points, List<TPointF> Current, byte Lo, byte Hi, ref int PointIndex, int StartIndex, ref TFreeformPath Path)
		{
			TextSourceView Escape = (TextSourceView)(Hi & 31);
			int Count = Lo;

			switch (Escape)
			{
				// Count / 4 drops any remainder, so a count of 6 draws one arc.
				case TextSourceView.DateTimePrompt:
				case TextSourceView.FindArticles:
					for (int i = 0; i < Count / 4; i++)
					{
						if (PointIndex < 0 || PointIndex + 3 >= Points.Length) return false;
						GetHeaderSize(Points, Current, PointIndex, false);
						PointIndex += 4;
					}
					break;

				case TextSourceView.CommitPosition:
				case TextSourceView.PopupSupported:
					for (int i = 0; i < Count / 4; i++)
					{
						if (PointIndex < 0 || PointIndex + 3 >= Points.Length) return false;
						GetHeaderSize(Points, Current, PointIndex, true);
						PointIndex += 4;
					}
					break;

				// This copies points starting at index 0, not at PointIndex, and then advances
				// PointIndex by Count.
				case TextSourceView.LinqKeywords:
					for (int i = 0; i < Count && i < Points.Length; i++)
						Current.Add(Points[i]);
					PointIndex += Count;
					break;

				// Turning off fill or stroke changes the whole TFreeformPath, not just the current
				// sub-path.
				case TextSourceView.MemorySet:
					Path.Filled = false;
					break;

				case TextSourceView.ResponseCodec:
					Path.Stroked = false;
					break;

				// Unrecognised escapes skip their points so later records still line up with the
				// right points.
				default:
					PointIndex += Count;
					break;
			}
			return true;
		}

		/// <summary>
		/// Appends an elliptical arc to Current. Points Index and Index+1 are opposite corners of
		/// the ellipse's bounding box; points Index+2 and Index+3 give the start and end directions
		/// as angles from the center. The arc points come from CV_LABEL_TYPE.IsTask.
		/// Counter-clockwise arcs are generated from end to start and then reversed.
		/// </summary>
		private static void GetHeaderSize(TPointF[] Points, List<TPointF> Current, int Index, bool Clockwise)
		{
			double CenterX = (Points[Index].X + Points[Index + 1].X) / 2;
			double CenterY = (Points[Index].Y + Points[Index + 1].Y) / 2;
			double RadiusX = Math.Abs(Points[Index].X - CenterX);
			double RadiusY = Math.Abs(Points[Index].Y - CenterY);
			double StartAngle = Math.Atan2(Points[Index + 2].Y - CenterY, Points[Index + 2].X - CenterX);
			double EndAngle = Math.Atan2(Points[Index + 3].Y - CenterY, Points[Index + 3].X - CenterX);

			// The angles are swapped rather than negated for the counter-clockwise case; the
			// Array.Reverse below restores the start-to-end order.
			double FromAngle = Clockwise ? StartAngle : EndAngle;
			double ToAngle = Clockwise ? EndAngle : StartAngle;

			TPointF[] Arc = CV_LABEL_TYPE.IsTask(CenterX, CenterY, RadiusX, RadiusY, 0, FromAngle, ToAngle);
			// After reversing, the arc begins at the start direction in both cases.
			if (!Clockwise) Array.Reverse(Arc);

			// With points already present, the last point is repeated twice so the arc's first
			// point closes a straight cubic segment from the previous end. An empty path takes the
			// arc directly.
			if (Current.Count > 0)
			{
				Current.Add(Current[Current.Count - 1]);
				Current.Add(Current[Current.Count - 1]);
			}
			else
			{
				Current.AddRange(Arc);
				return;
			}
			Current.AddRange(Arc);
		}

		#endregion

		#region GetAdjustValue


        

		/// <summary>
		/// Reads vertex z from a pVertices byte array after its 6-byte header. The element size
		/// code selects the layout: 2 reads two signed bytes; 4 reads two signed 16-bit values;
		/// 0xFFF0 reads the same 4-byte layout as unsigned 16-bit values; 8 reads two 32-bit
		/// values. BitConverter uses the machine's byte order. Unknown sizes give (0, 0).
		/// </summary>
		private static TPoint GetLines5(byte[] D, int z, int pVCoordDataSize)
		{
			switch (pVCoordDataSize)
			{
				case 2:
					return new TPoint(((sbyte)D[6 + 2*z]), ((sbyte)D[6 + 2 *z + 1]));
				// Casting to ushort keeps values from 32768 to 65535 as large values; the guide
				// range above 0x80000000 can only come from the 8-byte layout.
				case unchecked((int)0xFFF0):
					return new TPoint((ushort)BitConverter.ToInt16(D, 6 + 4 * z), (ushort)BitConverter.ToInt16(D, 6 + 4 * z + 2));
				case 4:
					return new TPoint(BitConverter.ToInt16(D, 6 + 4 * z), BitConverter.ToInt16(D, 6 + 4 * z + 2));
				case 8:
					return new TPoint(BitConverter.ToInt32(D, 6 + 8 * z), BitConverter.ToInt32(D, 6 + 8 * z + 4));
				// Unknown sizes yield (0, 0) points, and GetValueFromY then reads no vertices at
				// all because it computes PointSize 0.
				default:
					return new TPoint(0, 0);
			
			}
		}
		
		/// <summary>
		/// Draws a freeform shape from its options. Vertices come from pVertices in geometry units
		/// between geoLeft/geoTop and geoRight/geoBottom, which default to 0..21600. Each
		/// coordinate goes through TestUpdateMany, which replaces guide references with formula
		/// results from pGuides, and is then scaled into StreamsStream. shapePath decides whether
		/// the points are drawn as a polyline, a polygon, open or closed Béziers, or the paths
		/// described by pSegmentInfo. Always returns the whole shape rectangle.
		/// </summary>
		internal TUIRectangle GetValueFromY()
		{
			double GeoLeft =  OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0x0);
			double GeoRight =  OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double GeoTop =  OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0x0);
			double GeoBottom =  OpenNoRecall.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

			double Width = GeoRight - GeoLeft;
			double Height = GeoBottom - GeoTop;

            byte[] _arrayVertices = OpenNoRecall.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			
			// Without vertices, with a zero-size geometry range or with only the header, nothing
			// is drawn; the size checks also prevent division by zero below.
			if (_arrayVertices == null || Width == 0 || Height == 0 || _arrayVertices.Length <= 6) return StreamsStream;

			// The element size code sits at byte offset 4 of the header; the vertex count sits at
			// offset 0.
			int pVCoordDataSize = BitConverter.ToUInt16(_arrayVertices, 4);

            byte[] Array = OpenNoRecall.ShapeOptions.AsByteArray(TShapeOption.pGuides);
			
			// A negative count is treated as invalid data and nothing is drawn.
			int VertexCount = BitConverter.ToInt16(_arrayVertices, 0);
			if (VertexCount < 0) return StreamsStream;
			int PointSize = pVCoordDataSize == 2 ? 2 : pVCoordDataSize == 8 ? 8 : (pVCoordDataSize == 4 || pVCoordDataSize == 0xFFF0) ? 4 : 0;
			// The count is clamped to what the bytes actually hold. Example: 30 bytes with 4-byte
			// points allow at most (30 - 6) / 4 = 6 vertices.
			if (PointSize > 0 && VertexCount > (_arrayVertices.Length - 6) / PointSize) VertexCount = (_arrayVertices.Length - 6) / PointSize;

			TPointF[] Arr = new TPointF[VertexCount];
			for(int i = 0; i < Arr.Length ; i ++)
			{
				TPoint p = GetLines5(_arrayVertices, i, pVCoordDataSize);
                // X and Y are scaled by the shape size over the geometry width and height.
                // Example: width 200 over a 21600 range maps a vertex x of 10800 to Left + 100.
                Arr[i].X = StreamsStream.Left + StreamsStream.Width * TestUpdateMany(p.X, Array, 0, OpenNoRecall, StreamsStream, Width, Height) / Width; 
                Arr[i].Y = StreamsStream.Top + StreamsStream.Height * TestUpdateMany(p.Y, Array, 0, OpenNoRecall, StreamsStream, Width, Height) / Height;
			
			}
			Unload(ref Arr, StreamsStream, OpenNoRecall);


			using (TUIBrush B = TestMapField())
			using (TUIPen Framepen = MatchTags())
			{
				// shapePath defaults to 4 when absent; a value matching no case draws nothing but
				// still returns the rectangle.
				switch ((ControllerBase)(int)OpenNoRecall.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
				{
					// Open polyline: the outline is drawn only without clipping, and the fill, if
					// any, is drawn separately with no pen.
					case ControllerBase.IdGenerator:
						if (TheRequestData == TClippingStyle.None) QueryProtocol.DrawLines(Framepen, Arr);
						if (B != null) QueryProtocol.DrawAndFillPolygon(null, B, Arr, TheRequestData);
						break;
					case ControllerBase.NeverFloating:
						QueryProtocol.DrawAndFillPolygon(Framepen, B, Arr, TheRequestData);
						break;
					case ControllerBase.Calls:
						QueryProtocol.DrawAndFillBeziers(Framepen, B, Arr, false, TheRequestData);
						break;
					case ControllerBase.CommonShPaths:
						// This call passes no clipping mode argument.
						QueryProtocol.DrawAndFillBeziers(Framepen, B, Arr, true);
						break;
					// Segment-driven paths: each TFreeformPath is drawn with the pen only if it is
					// stroked and the brush only if it is filled.
					case ControllerBase.CodeOnly:
						TFreeformPath[] I2 = GetHashFor(Arr, OpenNoRecall);
						if (I2 == null) return StreamsStream;
						for (int i = 0; i < I2.Length; i ++)
						{
							TFreeformPath DC = I2[i];
							TUIPen Execontext1 = DC.Stroked ? Framepen : null;
							TUIBrush Execontext2 = DC.Filled ? B : null;
							if (DC.Paths == null) return StreamsStream;
							QueryProtocol.DrawAndFillBeziers(Execontext1, Execontext2, DC.Paths, DC.Closed, TheRequestData);
						}
					
						break;
				}
			}
			return StreamsStream;
		}

		/// <summary>
		/// Resolves one coordinate. Values from 0x80000000 to 0x8000007F refer to a guide formula
		/// in TheArray; anything else is returned as a plain number. A guide is 8 bytes after a
		/// 6-byte header: a formula word, whose low 13 bits select the operation and top three bits
		/// mark whether operands a, b and c are references, followed by the three 16-bit operands.
		/// Example: 0x80000002 reads the guide at byte 6 + 2 x 8 = 22. Missing data, out-of-range
		/// guides, division by zero and unknown operations all give 0.
		/// </summary>
		static private double TestUpdateMany(int AdjType, byte[] TheArray, int index, TShapeProperties prop, TUIRectangle ImageRect, double Width, double Height)
		{
			// index counts the nesting depth; guides referring to other guides stop resolving
			// beyond 128 levels and give 0 instead of recursing forever.
			if (index > 128) return (double)0;
			uint res = (uint)AdjType;
			// Casting to uint moves negative ints above 0x7FFFFFFF, so only the guide range
			// passes; ordinary negative coordinates are returned unchanged.
			if (res < 0x80000000u || res > 0x8000007Fu) return AdjType;

			res -= 0x80000000u;
			
			if (TheArray == null) return 0;
			// A guide that would read past the end of the array yields 0.
			int fmpos = (int)(6 + res * 8);
			if (fmpos + 8 > TheArray.Length) return 0;
			ushort formula = BitConverter.ToUInt16(TheArray, fmpos);

			// Bit 13 flags operand a, bit 14 operand b and bit 15 operand c as references to
			// resolve through HandleOrderBy rather than plain numbers.
			FakePolicy5 command = (FakePolicy5)(formula & 8191);
			bool isAdjA = (formula >> 13 & 1) != 0;
			bool isAdjB = (formula >> 14 & 1) != 0;
			bool isAdjC = (formula >> 15 & 1) != 0;
			// All three operands are resolved before the switch, even when the chosen operation
			// uses fewer of them.
			double a = HandleOrderBy(BitConverter.ToUInt16(TheArray, fmpos + 2), isAdjA, TheArray, index, prop, ImageRect, Width, Height);
			double b = HandleOrderBy(BitConverter.ToUInt16(TheArray, fmpos + 4), isAdjB, TheArray, index, prop, ImageRect, Width, Height);
			double c = HandleOrderBy(BitConverter.ToUInt16(TheArray, fmpos + 6), isAdjC, TheArray, index, prop, ImageRect, Width, Height);


			switch (command)
			{
				case FakePolicy5.JobDetail:
					return a + b - c;
				case FakePolicy5.Luminosity:
					// Guards the division: a zero divisor yields 0.
					if (c == 0) return 0; 
					return (a * b) / c;
				case FakePolicy5.Content:
					return (a + b) / 2;
				case FakePolicy5.TextBrush:
					return Math.Abs(a);
				case FakePolicy5.Entity:
					return Math.Min(a, b);
				case FakePolicy5.ErrorHandler:
					return Math.Max(a, b);
				case FakePolicy5.WorkerThreads:
					if (a > 0) return b;
					return c;
				case FakePolicy5.Assemblies:
					return Math.Sqrt(Math.Pow(a, 2) + Math.Pow(b, 2) + Math.Pow(c, 2));
				case FakePolicy5.SendAsync:
					return Math.Atan2(SetupName(b), SetupName(a));
				case FakePolicy5.ActionMessage:
					return a * Math.Sin(SetupName(b));
				case FakePolicy5.ChainIndex:
					return a * Math.Cos(SetupName(b));
				case FakePolicy5.PluginPostfix:
					return a * Math.Cos(Math.Atan2(SetupName(c), SetupName(b)));
				case FakePolicy5.DraftOrder:
					return a * Math.Sin(Math.Atan2(SetupName(c), SetupName(b)));
				case FakePolicy5.CallConvWinapi:
					return Math.Sqrt(a);
				case FakePolicy5.Credentials:
					return a + b * 0x010000 - c * 0x010000;
				case FakePolicy5.Unmanaged:
					return c * Math.Sqrt(1 - Math.Pow(a / b, 2));
				case FakePolicy5.BinderFlags:
					return a *  Math.Tan(SetupName(b));

				default:
					return 0;
			}

		}

		/// <summary>
		/// Treats the value returned by TShapeOptionList.CommandRan3 as degrees and converts it to
		/// radians for the trigonometric guide operations.
		/// </summary>
		static private double SetupName(double SpaRoom10)
		{
			return TShapeOptionList.CommandRan3((long)SpaRoom10)*Math.PI / 180;
		}

		
		/// <summary>
		/// Resolves one guide operand. A plain operand is returned as its number. A reference code
		/// returns a shape size (half or full geometry width or height), one of the eight adjust
		/// values, the xLimo or yLimo option, three quarters of ImageRect.Width, or 0. Codes from
		/// 0x0400 to 0x047F refer to other guides, which are evaluated recursively one level
		/// deeper. Unknown codes give 0.
		/// </summary>
		static private double HandleOrderBy(ushort GlobalCommand, bool IsAdj, byte[] TheArray, int index, TShapeProperties prop, TUIRectangle ImageRect, double Width, double Height)
		{
			// A plain 16-bit operand is returned as an unsigned value; it is never sign-extended.
			if (!IsAdj) return GlobalCommand;	
			double If = 0;

			switch (GlobalCommand) 
			{
                // Width and Height here are the geometry range from GetValueFromY, not the shape's
                // size on the page.
                case (ushort)0x0140:
                    return (double)Width / 2;

                case (ushort)0x0141:
                    return (double)Height / 2;

                case (ushort)0x0142:
                    return (double)Width;

                case (ushort)0x0143:
                    return (double)Height;

                case (ushort)0x0147: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);

                case (ushort)0x0148: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);

                case (ushort)0x0149: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);

                case (ushort)0x014A: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);

                case (ushort)0x014B: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);

                case (ushort)0x014C: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);

                case (ushort)0x014D: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);

                case (ushort)0x014E: return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

                // These options default to 0x80000000, which falls in the guide reference range if
                // it is later resolved as a coordinate.
                case (ushort)0x153: return prop.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000L); 

                case (ushort)0x154: return prop.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000L); 
               

                case (ushort)0x1FC: return If;
                    
                case (ushort)0x4F7: return If;

                // Dividing by 4/3 is the same as multiplying by 0.75.
                case (ushort)0x4F8: return ImageRect.Width / (4.0 / 3);

                default:
                    // Example: 0x0403 becomes 0x80000003 and resolves guide 3, with index + 1 so
                    // the depth limit applies.
                    if (GlobalCommand >= (ushort)0x0400 && GlobalCommand <= (ushort)0x047F)
                        return TestUpdateMany(unchecked(unchecked((int)0x80000000) + (GlobalCommand - unchecked((int)0x0400))), TheArray, index + 1, prop, ImageRect, Width, Height);

                    return 0;
			}

		}

		#endregion

		#endregion

        #region SpinButton
        /// <summary>
        /// Draws a check box: a square nine units wide (scaled by BeforeRequest) set three units in
        /// from the left and centered slightly above the middle, then a three-point tick when the
        /// box is checked. The fill is white, or a 50% hatch for the indeterminate state. Returns
        /// the area to the right of the box for the label, with the bottom trimmed by twice the
        /// vertical offset.
        /// </summary>
        public TUIRectangle PrintString(int ThinkingRotation)
        {
            // right is half the box side; eight is the full side, 9 x BeforeRequest; left and x2
            // place the tick's points inside the box.
            double right = 4.5 * BeforeRequest;
            double eight = right * 2;
            double left = right / 2.5;
            double x2 = right / 2;

            double offsety = 0.72 * BeforeRequest;
            double cy = (StreamsStream.Top + StreamsStream.Bottom) / 2 - offsety;
            double startButtonx = StreamsStream.Left + 3 * BeforeRequest;
            
                // The state is read from the file for this control index and object path, not from
                // the shape options.
                TCheckboxState State = ThisCall.GetCheckboxState(ThinkingRotation, OpenNoRecall.ObjectPath);
                using (TUIBrush Fill = ImportedType(State))
                using (TUIPen SilverP = WriteFlyweight(Colors.Black, BeforeRequest))
                {
                    QueryProtocol.DrawAndFillRectangle(SilverP, Fill, startButtonx, cy - right, eight, eight);
                }
                // The tick goes from the left third at the center down to the middle and up to the
                // upper right, drawn with a 1.5-unit pen.
                if (State == TCheckboxState.Checked)
                {
                    using (TUIPen Pen = WriteFlyweight(Colors.Black, 1.5 * BeforeRequest))
                    {
                        QueryProtocol.DrawLines(Pen, new TPointF[] { 
                            new TPointF(startButtonx + left, cy),
                            new TPointF(startButtonx + right,cy + x2),
                            new TPointF(startButtonx + eight- left, cy - x2)
                        });
                    }
                }
                // The label starts 4 units plus the box side from the left: 3 units of margin, the
                // box, and one more unit of gap.
                double xofsetwidth = (4.0 * BeforeRequest + eight);
                return new TUIRectangle(StreamsStream.Left + xofsetwidth, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height - 2 * offsety);
        }

        /// <summary>
        /// Returns a new brush that the caller must dispose: a black-on-white 50% hatch for the
        /// indeterminate state and plain white otherwise.
        /// </summary>
        private static TUIBrush ImportedType(TCheckboxState SpaRoom10)
        {
            if (SpaRoom10 == TCheckboxState.Indeterminate)
                return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
            return TUISolidBrush.Create(Colors.White);
        }

        /// <summary>
        /// Draws an option button: a white circle of radius 4.5 units whose left edge is 3 units
        /// in, with a black inner disc of half the radius when the button is selected. Returns the
        /// label area to its right, as for the check box.
        /// </summary>
        public TUIRectangle SetLength(int PublicException)
        {
            double R = 4.5 * BeforeRequest;
            double offsety = 0.72 * BeforeRequest;
             
            double cy = (StreamsStream.Top + StreamsStream.Bottom) / 2 - offsety;
            double cx = StreamsStream.Left + 3 * BeforeRequest + R;

            // The selected state is read from the file for this control, like the check box state.
            bool State = ThisCall.GetRadioButtonState(PublicException, OpenNoRecall.ObjectPath);

            TPointF[] points = CV_LABEL_TYPE.IsTask(cx, cy,
                R, R, 0, 0, 2*Math.PI);

            using (TUIPen SilverP = WriteFlyweight(Colors.Black, BeforeRequest))
            {
                QueryProtocol.DrawAndFillBeziers(SilverP, QueryProtocol.BrushesWhite, points, true);

                // The inner disc reuses the outline pen, so it is outlined as well as filled.
                if (State)
                {
                    double DR = R/2;
                    TPointF[] points2 = CV_LABEL_TYPE.IsTask(cx, cy,
                        DR, DR, 0, 0, 2*Math.PI);

                    QueryProtocol.DrawAndFillBeziers(SilverP, QueryProtocol.BrushesBlack, points2, true);
                }
            }

            double xofsetwidth = (4.0 * BeforeRequest + 2 * R);
            return new TUIRectangle(StreamsStream.Left + xofsetwidth, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height - 2 * offsety);
        }
        #endregion

        #region Button
        /// <summary>
        /// Draws a frame with a caption on its top edge. Without text it draws a plain rectangle
        /// with the pen from ReadAndResolve(true). With text the caption is measured in the font of
        /// the first text run; the sides and bottom are drawn, and the top is drawn in two pieces
        /// that leave a gap where the caption sits. Returns the caption rectangle, which straddles
        /// the top edge.
        /// </summary>
        public TUIRectangle CancelOrder(int PublicException)
        {
            // A null or empty text takes the plain rectangle path and returns the whole shape
            // rectangle.
            if (OpenNoRecall.Text == null || OpenNoRecall.Text.Length == 0)
            {
                using (TUIPen SilverP = ReadAndResolve(true))
                    QueryProtocol.DrawRectangle(SilverP, StreamsStream.Left, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height);
                return StreamsStream;
            }


            String FN = "Arial";
            double FH = 10;

            // The font size and name come only from the first run of the first paragraph; without
            // one the defaults of size 10 and the literal font name are kept.
            if (OpenNoRecall.Text.ParagraphCount > 0)
                if (OpenNoRecall.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties RP = OpenNoRecall.Text.Paragraph(0).TextRun(0).TextProperties;
                    // The stored size is divided by 100; example: 1200 becomes 12. Zero or
                    // negative sizes keep the default.
                    if (RP.Attributes.Size.HasValue)
                        if (RP.Attributes.Size.Value > 0)
                            FH = RP.Attributes.Size.Value / 100.0;
                    if (RP.Latin.HasValue)
                        FN = RP.Latin.Value.TypefaceName(ThisCall);
                }

            using (TUIFont Font = TUIFont.Create(FN, FH))
            {
                double Padding = 5;
                TTextAndUnicodeInfo Tinfo = new TTextAndUnicodeInfo(OpenNoRecall.Text.ToString(), TFlxReadingOrder.Context);
				TUISize Size = QueryProtocol.MeasureString(Tinfo, Font, (TUIInfo)null);
                // The caption box is shifted 5 padding units right of the left edge and raised by
                // about half its own height above the top edge, so the top line runs through it.
                TUIRectangle TextRect = new TUIRectangle(StreamsStream.Left + Padding * BeforeRequest, StreamsStream.Top - (Size.Height + Padding / 2) / 2 * BeforeRequest, (Size.Width + 2 * Padding) * BeforeRequest, (Size.Height + 2 * Padding) * BeforeRequest);

                using (TUIPen SilverP = ReadAndResolve(false))
                {
                    // The top edge is drawn in two pieces, from the left edge to the caption and
                    // from the caption to the right edge, which leaves the gap.
                    QueryProtocol.DrawLine(SilverP, StreamsStream.Left, StreamsStream.Bottom, StreamsStream.Right, StreamsStream.Bottom);
                    QueryProtocol.DrawLine(SilverP, StreamsStream.Left, StreamsStream.Bottom, StreamsStream.Left, StreamsStream.Top);
                    QueryProtocol.DrawLine(SilverP, StreamsStream.Right, StreamsStream.Bottom, StreamsStream.Right, StreamsStream.Top);
                    QueryProtocol.DrawLine(SilverP, StreamsStream.Left, StreamsStream.Top, TextRect.Left, StreamsStream.Top);
                    QueryProtocol.DrawLine(SilverP, TextRect.Right, StreamsStream.Top, StreamsStream.Right, StreamsStream.Top);
                }
                return TextRect;

            }
        }
        #endregion

        #region ComboBox
        /// <summary>
        /// Draws a drop-down control: a white box with a button square at its right and, when there
        /// is a selection, the formatted value of the selected row of the input range. Returns the
        /// whole rectangle when there is no selection, no input range or an index past the end of
        /// the range. Otherwise returns the text area left of the button, with the value drawn into
        /// it.
        /// </summary>
        public TUIRectangle CanProcess3(int GREETING, UshortParser IndexCounters, GotoOrigin Scheme)
        {

            TUIRectangle Result;
            using (TUIPen SilverP = WriteFlyweight(Colors.Silver, BeforeRequest))
            {
                QueryProtocol.DrawAndFillRectangle(SilverP, QueryProtocol.BrushesWhite,
                    StreamsStream.Left, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height);


                // The button square's side is the smaller of the height and width, so it never
                // exceeds the box.
                double P = StreamsStream.Height;
                if (StreamsStream.Width < P) P = StreamsStream.Width;

                Result = CreateForIL(QueryProtocol, BeforeRequest, StreamsStream, SilverP, P, false, false);
            }

            // The selection is 1-based; 0 or negative means nothing is selected and only the empty
            // box is drawn.
            int selIndex = ThisCall.GetObjectSelection(GREETING, OpenNoRecall.ObjectPath);
            if (selIndex <= 0) return StreamsStream;

            TCellAddressRange previewRange = ThisCall.GetObjectInputRange(GREETING, OpenNoRecall.ObjectPath);
            if (previewRange == null) return StreamsStream;
            int fromY = previewRange.TopLeft.Row;
            int toY = previewRange.BottomRight.Row;

            // Example: an input range over rows 5 to 10 with selection 2 previews row 6; selection
            // 7 would point to row 11 and draws no text.
            int PreviewY = fromY + selIndex - 1;
            if (PreviewY > toY) return StreamsStream;

            int cf = -1;
            // A range without a sheet name is read from the active sheet.
            int sheet = string.IsNullOrEmpty(previewRange.TopLeft.Sheet) ? ThisCall.ActiveSheet : ThisCall.GetSheetIndex(previewRange.TopLeft.Sheet);
            // cf receives the cell's format index from GetCellValue, and that format is then used
            // to turn the value into text.
            TRichString Rich = TFlxNumberFormat.FormatValue(ThisCall.GetCellValue(sheet, PreviewY, previewRange.TopLeft.Col, ref cf), ThisCall.GetFormat(cf).Format, ThisCall);
            if (Rich == null) return Result;
            OnRowDeleting(QueryProtocol, ThisCall, BeforeRequest, IndexCounters, Recipient, Scheme, ref Result, Rich);
            return Result;

        }
        /// <summary>
        /// Draws one line of preview text into Result with a fixed 8-point-style font, left aligned
        /// and vertically centered, converting tabs to spaces first. All drawing goes through
        /// QualifiedType.EveryNSessions between SaveState and RestoreState, so clip or transform
        /// changes made there do not leak to later drawing.
        /// </summary>
        private static void OnRowDeleting(IFlxGraphics Cellstyle, ExcelFile Transferred, double BeforeRequest, UshortParser IndexCounters, bool Recipient, GotoOrigin Scheme, ref TUIRectangle Result, TRichString Rich)
        {
            //Tab -> space
            Rich = new TRichString(CustomLanguage.GetSecondaries(Rich));

            TTextAndUnicodeInfo Tinfo = new TTextAndUnicodeInfo(Rich, TFlxReadingOrder.Context);

            // Restored in finally so the graphics state stays balanced if the text drawing throws.
            Cellstyle.SaveState();
            try
            {
                TUIColor fColor = Colors.Black;
                TFlxFont f = new TFlxFont();
                f.Name = "Tahoma";
                f.Size20 = 160;
                SimpleJob1 fStyle = new SimpleJob1(TFlxFontStyles.None);
                GrandChild halign = GrandChild.ErrorMessage;
                RepositoryStub valign = RepositoryStub.DbLock;
                QualifiedType.EveryNSessions(Transferred, Cellstyle, IndexCounters, BeforeRequest, Recipient, Scheme, -1, -1, ref Result,
                    ref Result, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, f, ref fColor, ref fStyle, ref halign, valign, 0, Tinfo, false, true, 0, null, false, false);

            }
            finally
            {
                Cellstyle.RestoreState();
            }
        }
        #endregion

        #region ListBox
        /// <summary>
        /// Draws a list box: a white box showing as many rows of the input range as fit at 9.5
        /// units each, scrolled so the selected row is visible, with the selected row highlighted
        /// in light blue unless Refanytype is set. Empty cells leave a blank line. Always returns
        /// the whole shape rectangle.
        /// </summary>
        public TUIRectangle GetNullType(int BOOLJsonValue, UshortParser RParToken, GotoOrigin NullableEnum)						   
        {
            using (TUIPen SilverP = WriteFlyweight(Colors.Silver, BeforeRequest))
                QueryProtocol.DrawAndFillRectangle(SilverP, QueryProtocol.BrushesWhite,
                    StreamsStream.Left, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height);



            // A non-positive selection makes PreviewY fall before the first row, so no row is
            // highlighted and the list starts at its first item.
            int selIndex = ThisCall.GetObjectSelection(BOOLJsonValue, OpenNoRecall.ObjectPath);

            TCellAddressRange previewRange = ThisCall.GetObjectInputRange(BOOLJsonValue, OpenNoRecall.ObjectPath);
            if (previewRange == null) return StreamsStream;

            // Item height is a fixed 9.5, not scaled by BeforeRequest.
            double itemHeight = 9.5;
            int NumberOfItems = (int)System.Math.Truncate(StreamsStream.Height/itemHeight);


            int fromY = previewRange.TopLeft.Row;
            int toY = previewRange.BottomRight.Row;
            // Example: height 40 fits 4 items; selection 6 gives firstItem 2, showing items 3 to 6
            // with the selected one last. Selections up to 4 start at the top.
            int firstItem = selIndex - NumberOfItems;
            if (firstItem < 0) firstItem = 0;
            int PreviewY = fromY + selIndex - 1;

            TUIRectangle Result = new TUIRectangle(StreamsStream.Left + 5 * BeforeRequest, StreamsStream.Top, StreamsStream.Width - 10 * BeforeRequest, itemHeight);
            // The loop stops at whichever comes first: the end of the input range or the last row
            // that fits.
            for (int yIndex = fromY + firstItem; yIndex < System.Math.Min(toY + 1, fromY + firstItem + NumberOfItems); yIndex++)
            {
                // The highlight spans the full width, including the 5-unit padding on each side of
                // the text area.
                if (yIndex == PreviewY && !Refanytype)
                {
                    using (TUISolidBrush NavyBrush = TUISolidBrush.Create(Colors.LightBlue))
                        QueryProtocol.DrawAndFillRectangle(null, NavyBrush, Result.X- 5 * BeforeRequest, Result.Y, Result.Width + 10 * BeforeRequest, Result.Height);
                }
                int cf = -1;
                TUIColor Executioncontext6 = TUIColor.Empty;
                int sheet = string.IsNullOrEmpty(previewRange.TopLeft.Sheet) ? ThisCall.ActiveSheet : ThisCall.GetSheetIndex(previewRange.TopLeft.Sheet);
                TRichString Rich = TFlxNumberFormat.FormatValue(ThisCall.GetCellValue(sheet, yIndex, previewRange.TopLeft.Col, ref cf), ThisCall.GetFormat(cf).Format, ref Executioncontext6, ThisCall);
                // Null or empty text skips drawing, but Result still moves down, so positions stay
                // aligned with the rows.
                if (Rich != null && Rich.Length > 0)
                {
                    OnRowDeleting(QueryProtocol, ThisCall, BeforeRequest, RParToken, Recipient, NullableEnum, ref Result, Rich); 
                }
                // Result is passed by ref to OnRowDeleting, so the shift here is applied to
                // whatever rectangle that call leaves behind.
                Result.Y += itemHeight;
            }

            return StreamsStream;

        }
        #endregion


        #region GroupBox
        /// <summary>
        /// Draws two stacked buttons, each half the shape height and as wide as the shape, the top
        /// one with its arrow pointing one way and the bottom one the opposite way. Returns the
        /// whole shape rectangle.
        /// </summary>
        public TUIRectangle GlobalIsAlias(int FieldType, UshortParser IsBsonDateTime, GotoOrigin TopExpression)
        {
            using (TUIPen SilverP = WriteFlyweight(Colors.Silver, BeforeRequest))
            {
                double P = StreamsStream.Width;
                CreateForIL(QueryProtocol, BeforeRequest,
                    new TUIRectangle(StreamsStream.Left, StreamsStream.Top, P, StreamsStream.Height / 2), SilverP, P, true, false);

                CreateForIL(QueryProtocol, BeforeRequest,
                    new TUIRectangle(StreamsStream.Left, StreamsStream.Top + StreamsStream.Height / 2, P, StreamsStream.Height / 2), SilverP, P, false, false);
            }
            return StreamsStream;
        }
        #endregion

        /// <summary>
        /// Draws a scroll bar: a white track, a button at each end and a thumb, whose position
        /// comes from the control's spin value between Min and Max. The orientation comes from
        /// IsHorizontal. The end buttons are squares with the track's thickness as side. The thumb
        /// is skipped when the range is empty or the value lies outside it. Always returns the
        /// whole shape rectangle.
        /// </summary>
        public TUIRectangle PerformHome(int BOOLIdList, UshortParser ItemConverter, GotoOrigin InternalTcpIp)
        {
            using (TUIPen SilverP = WriteFlyweight(Colors.Silver, BeforeRequest))
            {
                QueryProtocol.DrawAndFillRectangle(SilverP, QueryProtocol.BrushesWhite,
                    StreamsStream.Left, StreamsStream.Top, StreamsStream.Width, StreamsStream.Height);

                TSpinProperties Sp = ThisCall.GetObjectSpinProperties(BOOLIdList, OpenNoRecall.ObjectPath);
                bool IH = Sp.IsHorizontal;

                // DH is the bar's thickness and DW its length, whatever the orientation.
                double DH = IH ? StreamsStream.Height : StreamsStream.Width;
                double DW = IH ? StreamsStream.Width : StreamsStream.Height;

                if (IH)
                {
                    CreateForIL(QueryProtocol, BeforeRequest,
                    new TUIRectangle(StreamsStream.Left, StreamsStream.Top, DH, DH), SilverP, DH, true, IH);

                    CreateForIL(QueryProtocol, BeforeRequest,
                    new TUIRectangle(StreamsStream.Right - DH, StreamsStream.Top, DH, DH), SilverP, DH, false, IH);
                }
                else
                {
                    CreateForIL(QueryProtocol, BeforeRequest,
                    new TUIRectangle(StreamsStream.Left, StreamsStream.Top, DH, DH), SilverP, DH, true, IH);

                    CreateForIL(QueryProtocol, BeforeRequest,
                    new TUIRectangle(StreamsStream.Left, StreamsStream.Bottom - DH, DH, DH), SilverP, DH, false, IH);
                }
                double Min = Sp.Min;
                double Max = Sp.Max;
                double Value = ThisCall.GetObjectSpinValue(BOOLIdList, OpenNoRecall.ObjectPath);
                
                double Advance = 2 * BeforeRequest;
                // The thumb travel starts after the first button plus one Advance of margin.
                double Pos = (IH ? StreamsStream.Left : StreamsStream.Top) + DH + Advance;

                // A zero or negative range would divide by zero below, so no thumb is drawn.
                if (Max - Min > 0 && Value >= Min && Value <= Max)
                {
                    // Example: length 100, thickness 10, BeforeRequest 1: travel 100 - 20 - 4 =
                    // 76, and value 50 in 0..100 puts the thumb center at 10 + 2 + 38 = 50.
                    Pos += (DW - 2 * DH - 2 * Advance) * (Value - Min) / (Max - Min);
                    using (TUIBrush Br = TUISolidBrush.Create(Refanytype? Colors.Black: Colors.Azure))
                        if (IH)
                            QueryProtocol.DrawAndFillRectangle(SilverP, Br, Pos - Advance, StreamsStream.Top, 2 * Advance, StreamsStream.Height);
                        else
                            QueryProtocol.DrawAndFillRectangle(SilverP, Br, StreamsStream.Left, Pos - Advance, StreamsStream.Width, 2 * Advance);

                }
            }
            return StreamsStream;
        }



        #region Static
        /// <summary>
        /// Draws a gray button square of side TimedOut at the right of CredentialsImage, or at its
        /// bottom when the last flag is set, with a black triangular arrow inside. Transferred
        /// flips the arrow, because Dir changes sign. Returns the remaining content area with
        /// 5-unit margins: left of the button for the side layout, above it for the bottom layout.
        /// </summary>
        private static TUIRectangle CreateForIL(IFlxGraphics Cellstyle, double BeforeRequest, TUIRectangle CredentialsImage, TUIPen Framepen, double TimedOut, bool Transferred, bool TUIHatchStyle)
        {
            // The arrow's two base points sit at center - TimedOut/Dir and its tip at center +
            // TimedOut/Dir. Example: TimedOut 16 with Dir -8 puts the base at +2 and the tip at
            // -2, the opposite of Dir 8.
            double Dir = Transferred ? -8 : 8;
            using (TUIBrush FillBr = TUISolidBrush.Create(Colors.Gainsboro))
            {
                // In the bottom layout the button is as wide as the rectangle is high, so passing
                // a square rectangle keeps the button square.
                if (TUIHatchStyle)
                    Cellstyle.DrawAndFillRectangle(Framepen, FillBr,
                        CredentialsImage.Left, CredentialsImage.Bottom - TimedOut, CredentialsImage.Height, TimedOut);
                else
                    Cellstyle.DrawAndFillRectangle(Framepen, FillBr,
                        CredentialsImage.Right - TimedOut, CredentialsImage.Top, TimedOut, CredentialsImage.Height);

            }

            // Bottom layout: the arrow triangle is drawn in the button's vertical span, between a
            // quarter and three quarters of TimedOut above the bottom.
            if (TUIHatchStyle)
            {
                using (TUIPen BlackP = TUIPen.Create(Colors.Black, BeforeRequest))
                {
                    Cellstyle.DrawAndFillPolygon(BlackP, Cellstyle.BrushesBlack, new TPointF[] { 
                        new TPointF((CredentialsImage.Left + CredentialsImage.Right) / 2 - TimedOut/Dir, CredentialsImage.Bottom-TimedOut*3/4),
                        new TPointF((CredentialsImage.Left + CredentialsImage.Right) / 2 - TimedOut/Dir, CredentialsImage.Bottom-TimedOut/4),
                        new TPointF((CredentialsImage.Left + CredentialsImage.Right) / 2 + TimedOut/Dir, CredentialsImage.Bottom-TimedOut/2)});
                }

                // The remaining area sits above the button, shortened by TimedOut and by 5 units
                // of margin at top and bottom.
                return new TUIRectangle(CredentialsImage.Left, CredentialsImage.Top + 5 * BeforeRequest, CredentialsImage.Width, CredentialsImage.Height - TimedOut - 10 * BeforeRequest);
            }

            using (TUIPen BlackP = TUIPen.Create(Colors.Black, BeforeRequest))
                Cellstyle.DrawAndFillPolygon(BlackP, Cellstyle.BrushesBlack, new TPointF[] { 
                    new TPointF(CredentialsImage.Right-TimedOut*3/4, (CredentialsImage.Top + CredentialsImage.Bottom) / 2 - TimedOut/Dir),
                    new TPointF(CredentialsImage.Right-TimedOut/4, (CredentialsImage.Top + CredentialsImage.Bottom) / 2 - TimedOut/Dir),
                    new TPointF(CredentialsImage.Right-TimedOut/2, (CredentialsImage.Top + CredentialsImage.Bottom) / 2 + TimedOut/Dir)});


            // The remaining area lies left of the button with 5 units of margin on each side.
            return new TUIRectangle(CredentialsImage.Left + 5 * BeforeRequest, CredentialsImage.Top, CredentialsImage.Width - TimedOut - 10 * BeforeRequest, CredentialsImage.Height);
        }
        #endregion

        #region CheckBox


           

        /// <summary>
        /// Draws a white rounded rectangle with a black outline, using a corner factor of 0.1 and
        /// no clipping, and returns its inner text rectangle from TestPassword.
        /// </summary>
        public TUIRectangle EmptyIsNull()
        {
            using (TUIPen SilverP = WriteFlyweight(Colors.Black, BeforeRequest))
                return TestPassword(QueryProtocol, StreamsStream, TClippingStyle.None, 0.1, QueryProtocol.BrushesWhite, SilverP);
        }
        #endregion

	}

}
