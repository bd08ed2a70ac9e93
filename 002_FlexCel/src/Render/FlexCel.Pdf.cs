/*
 * Turns a shape's bounds (FakeDnsIpsCmd) and its shape options (BodyExpression) into point lists,
 * rectangles and image calls, all handed to the IMPLICIT target, with one method per shape or
 * control kind. Most shape methods follow one path: read an adjust value from the shape options,
 * scale it by the bounds, fill a point array, pass it through ForwardChar1, give it to IMPLICIT
 * with the brush from UnscheduleJob and the pen from TestDbMetadata, and usually return an inner
 * rectangle passed through TryConnect. Pictures go from GetScanner to ClearTake, which decodes,
 * crops, optionally converts and mirrors the image. Custom geometry goes through GetLine, which
 * decodes the vertex, guide and segment byte arrays. Form controls read their state from TimeRange
 * and scale fixed sizes by Vruler; the shared state is the inherited bounds, options, clipping
 * style (Spreadsheets) and target, since the class declares no fields.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Everything drawn here comes from inherited members. FakeDnsIpsCmd serves as the bounds,
	/// BodyExpression as the shape properties and IMPLICIT as the receiver of every call.
	/// Spreadsheets is the clipping style, and UnscheduleJob and TestDbMetadata supply a disposable
	/// brush and pen, either of which may be null.
	/// </summary>
	internal class SuperClassA : TeamsSample
	{
		/// <summary>
		/// Passes every argument to TeamsSample unchanged, so all state the methods below rely on
		/// is set up by the base.
		/// </summary>
		public  SuperClassA(FlexCel.Core.OrderStatus TrimTo, FlexCel.Core.ExcelFile  Language, FlexCel.Core.TShapeProperties LogPath, LogHost  ReadSymbols, FlexCel.Core.TUIRectangle ChildNodes, FlexCel.Core.TUIRectangle Deselect, double MapReduce, FlexCel.Core.TClippingStyle BuildLogger, bool ListType, bool LoadedAssembly, bool ModelBinders) : base(TrimTo, Language, LogPath, ReadSymbols, ChildNodes, Deselect, MapReduce, BuildLogger, ListType, LoadedAssembly, ModelBinders) {}

		/// <summary>
		/// Draws an encoded picture into BundleInit in these steps. TestBackground decodes the
		/// stream, and ReloadLoaded applies the crop in Boolean2 in image pixels. The image is then
		/// optionally turned to grayscale (ViewState) and then to bi-level (FullText).
		/// ReadAcceptType remaps the destination for the flips (VarianceToken is FlipH and
		/// AdjustLocation is FlipV, as GetScanner passes them). Finally the image goes to
		/// Test1Chunk with the transparency, brightness, contrast, gamma and frame colour values.
		/// </summary>
		internal static void ClearTake(FlexCel.Core.OrderStatus NumJobsFired, FlexCel.Core.TCropArea Boolean2, Int64 BreakToken, int OpenRecent, int Milliseconds, int CurrentDomain, FlexCel.Core.TUIColor GoBackToStart, bool FullText, bool ViewState,  FlexCel.Core.TUIRectangle BundleInit, MemoryStream InToken, MemoryStream TheItems, bool VarianceToken, bool AdjustLocation)
		{
			// Both streams may just have been written, so they are rewound before decoding;
			// TheItems is optional and may be null.
			InToken.Position = 0;
			
			if (TheItems != null) TheItems.Position = 0;

			// The decoded image belongs to this using block. Converted copies made below are
			// disposed separately, and only when they are a different object from it.
			using (var CallMyBackups = TestBackground(InToken, BundleInit))
			{
				try
				{
					bool IsFromFile;
					// The crop is measured against the decoded image's own pixel size, not the
					// destination rectangle, so crop fractions do not depend on how large the
					// picture is drawn.
					var Ispartial = ReloadLoaded(Boolean2, new FlexCel.Core.TUIRectangle(0, 0, CallMyBackups.Width, CallMyBackups.Height), out IsFromFile);

					// IsFromFile false means the crop edges crossed or ran past the image. A
					// zero-sized result means nothing visible is left. In either case no call
					// reaches the target and the method returns quietly.
					if (IsFromFile && Ispartial.Width > 0 && Ispartial.Height > 0)
					{
						var allImg = CallMyBackups;
						try
						{
							// Grayscale is applied first, so when both options are set the
							// bi-level step below works on the grayscale copy rather than on the
							// original.
							if (ViewState)
							{
								InToken = null; //avoids using TheImg later.
								// ConvertToGrayscale returns a new image, so allImg now differs
								// from CallMyBackups; the reference checks in the finally blocks
								// rely on this to dispose it.
								allImg = CallMyBackups.ConvertToGrayscale();
							}

							if (FullText)
							{
								InToken = null; //avoids using TheImg later.
								// BiLevelImg starts as allImg so that the finally block still has
								// something to assign back if ConvertToBiLevel throws.
								var BiLevelImg = allImg;
								try
								{
									BiLevelImg = allImg.ConvertToBiLevel();
								}
								finally
								{
									// Releases only an intermediate grayscale copy; the original
									// decoded image is left to the using block.
									if (!ReferenceEquals(allImg, CallMyBackups)) allImg.Dispose();
									allImg = BiLevelImg;
								}
							}
							

							// ReadAcceptType changes the target's transform, and that change is
							// undone in the finally below, so the remapped rectangle is computed
							// right before drawing.
							var DestDest = ReadAcceptType(NumJobsFired, BundleInit, VarianceToken, AdjustLocation);
							
							try
							{
								NumJobsFired.Test1Chunk(allImg, DestDest, Ispartial, BreakToken, OpenRecent, Milliseconds, CurrentDomain, GoBackToStart, InToken, TheItems);
							}
 
							finally
							{
								// Undoes the transform set up by ReadAcceptType. That method only
								// changed anything when a flip was requested, so both calls are
								// guarded by the same two flags. Here the non-short-circuit |
								// gives the same result as ||.
								if (VarianceToken | AdjustLocation) NumJobsFired.AsNotFound();
							}
						}
						finally
						{
							// Covers whichever converted image is current, grayscale or bi-level;
							// it never touches the decoded original.
							if (!ReferenceEquals(allImg, CallMyBackups)) allImg.Dispose();
						}
					}
				}
				catch(System.Runtime.InteropServices.ExternalException Worker2)
				{
					// Decoding and conversion failures are reported through FlexCelTrace only when
					// CommentUri is set, and are otherwise swallowed. A damaged picture then
					// leaves its area undrawn instead of stopping the render.
					if (FlexCel.Core.FlexCelTrace.CommentUri) FlexCel.Core.FlexCelTrace.UnFrameData(new FlexCel.Core.TRenderCorruptImageError(Worker2.Message)); 
				}
				catch (FlexCel.Core.FlexCelException Worker2)
				{
					// A FlexCelException from the same steps gets the same treatment and is
					// reported as the same TRenderCorruptImageError type.
					if (FlexCel.Core.FlexCelTrace.CommentUri) FlexCel.Core.FlexCelTrace.UnFrameData(new FlexCel.Core.TRenderCorruptImageError(Worker2.Message));
				}
			}
		}

		/// <summary>
		/// Converts the four crop values, counted in 1/65536ths of the image size, into a source
		/// rectangle in pixels. Example: a 200×100 image with CropFromLeft 16384 and CropFromBottom
		/// 32768 gives Left 50, Top 0, Right 200 and Bottom 50, so the result is (50, 0, 150, 50).
		/// Negative crop values widen the rectangle past the image.
		/// </summary>
		private static FlexCel.Core.TUIRectangle ReloadLoaded(FlexCel.Core.TCropArea Departures, FlexCel.Core.TUIRectangle IsPartial, out bool IsFromFile)
		{
			// Starts out valid; only the overlap checks below can clear it.
			IsFromFile = true;

			// With no crop at all, the input rectangle comes back as it is and IsFromFile stays
			// true.
			if (Departures.CropFromLeft != 0 || Departures.CropFromRight != 0 || Departures.CropFromTop != 0 || Departures.CropFromBottom != 0)
			{
				Double h = IsPartial.Height;
				Double CropFromTop65536 = h / 65536;

				Double w = IsPartial.Width;
				Double CropFromLeft65536 = w / 65536;

				Double Left = Departures.CropFromLeft * CropFromLeft65536;
				Double Top = Departures.CropFromTop * CropFromTop65536;
				Double Right = w - Departures.CropFromRight * CropFromLeft65536;
				Double Bottom = h - Departures.CropFromBottom * CropFromTop65536;

				// Edges that cross or leave the image mark the crop invalid. The rectangle is
				// still built and may have a negative size, so callers must check IsFromFile
				// before using it.
				if (Left > w) IsFromFile = false;
				if (Top > h) IsFromFile = false;
				if (Right < Left) IsFromFile = false;
				if (Bottom < Top) IsFromFile = false;

				return new FlexCel.Core.TUIRectangle(Left, Top, Right - Left, Bottom - Top);
			}
			return IsPartial;
		}

		/// <summary>
		/// Prepares the target for a mirrored draw and returns the rectangle to draw into
		/// afterwards. FciEnergy is the horizontal flip and CausesDirty the vertical one. With
		/// neither flag the rectangle is returned untouched and the target is not called, which
		/// matches the guarded AsNotFound call in ClearTake.
		/// </summary>
		private static FlexCel.Core.TUIRectangle ReadAcceptType(FlexCel.Core.OrderStatus IsPartialPart, FlexCel.Core.TUIRectangle MethodInfos, bool FciEnergy, bool CausesDirty)
		{
			if (!FciEnergy && !CausesDirty) return MethodInfos;
			
			// Paired with the AsNotFound call in ClearTake's finally block; every path below this
			// line depends on that later call.
			IsPartialPart.ExceptionTest2();
			FlexCel.Core.TPointF Ans;
			if (FciEnergy)
			{
				if (CausesDirty)
				{
					// Both flips: both axes get -1, and the bottom-right corner goes through the
					// matrix that negates x and y, so that corner becomes the origin of the
					// returned rectangle.
					IsPartialPart.SafeGetTypes(-1, -1);
					Ans = IsPartialPart.CreateCaret(new FlexCel.Core.TPointF(MethodInfos.Right, MethodInfos.Bottom), new Double[]{-1, 0, 0, -1, 0, 0});
				}
				else
				{
					// Horizontal flip only: x is negated, so the top-right corner is the one
					// mapped to the origin.
					IsPartialPart.SafeGetTypes(-1, 1);
					Ans = IsPartialPart.CreateCaret(new FlexCel.Core.TPointF(MethodInfos.Right, MethodInfos.Top), new Double[]{-1, 0, 0, 1, 0, 0});
				}
			}
			else
			{
				// Vertical flip only: y is negated, so the bottom-left corner is mapped to the
				// origin.
				IsPartialPart.SafeGetTypes(1, -1);
				Ans = IsPartialPart.CreateCaret(new FlexCel.Core.TPointF(MethodInfos.Left, MethodInfos.Bottom), new Double[]{1, 0, 0, -1, 0, 0});
			}				

			// Only the origin moves; width and height are kept, because mirroring does not resize.
			return new FlexCel.Core.TUIRectangle(Ans.X, Ans.Y, MethodInfos.Width, MethodInfos.Height);
		}



		/// <summary>
		/// Decodes the stream into an image that the caller must dispose. A metafile larger than
		/// twice the target in either direction is rasterized to the target and the metafile is
		/// released. For a 100×50 target, a 250×80 metafile is rasterized because 250 &gt; 200,
		/// while a 150×90 one is kept. Other images, and zero-sized ones, come back unchanged.
		/// </summary>
		private static FlexCel.Core.TUIImage TestBackground(MemoryStream Manager, FlexCel.Core.TUIRectangle RequiresAmount)
		{
			FlexCel.Core.TUIImage Ans = FlexCel.Core.TUIImage.FromStream(Manager);
			try
			{
				// A zero or negative size skips the metafile check; the crop step in ClearTake
				// then yields an empty area and nothing is drawn.
				if (Ans.Width <= 0 || Ans.Height <= 0) return Ans;

                if (Ans.IsMetafile)
				{
					if (Ans.Width > RequiresAmount.Width*2 || Ans.Height > RequiresAmount.Height*2)
					{
						try
						{
							return Ans.RasterMetafile(RequiresAmount);
						}
						finally
						{
							// Runs whether rasterizing succeeds or throws. Ans is then set to null
							// so that the outer catch does not dispose the metafile a second time.
							Ans.Dispose();
							Ans = null;
						}
					}
				}
			}
			catch
			{
				// Any failure disposes whatever was decoded before rethrowing, so the caller never
				// receives a half-built image.
				if (Ans != null) Ans.Dispose();
				throw;
			}
			return Ans;
		}

		/// <summary>
		/// Gathers the four crop options into a TCropArea; a missing option leaves that side at the
		/// TCropArea default. Values are cast straight to int and stay in the 1/65536 units that
		/// ReloadLoaded expects.
		/// </summary>
		private static FlexCel.Core.TCropArea CalculateSize(FlexCel.Core.TShapeOptionList ChildNode)
		{
			var Ans = new FlexCel.Core.TCropArea();
			FlexCel.Core.ResetPassword PropVal = ChildNode[FlexCel.Core.TShapeOption.cropFromRight]; 
			if (PropVal != null) Ans.CropFromRight = (int)PropVal.ProjectContent;

			PropVal = ChildNode[FlexCel.Core.TShapeOption.cropFromTop]; 
			if (PropVal != null) Ans.CropFromTop = (int)PropVal.ProjectContent;

			PropVal = ChildNode[FlexCel.Core.TShapeOption.cropFromLeft]; 
			if (PropVal != null) Ans.CropFromLeft = (int)PropVal.ProjectContent;

			PropVal = ChildNode[FlexCel.Core.TShapeOption.cropFromBottom];
			if (PropVal != null) Ans.CropFromBottom = (int)PropVal.ProjectContent;

			return Ans;
		}


		/// <summary>
		/// Draws a picture shape: it fetches the image bytes for the object at TryEnd, then fills,
		/// draws and outlines the bounds. Which stream holds the image depends on OnKeywordRole and
		/// on the type that the alternate call reports. DoubleProperty only affects how the fill
		/// brush is made.
		/// </summary>
		internal void GetScanner(FlexCel.Core.IEmbeddedObjects CanWrite, int TryEnd, bool DoubleProperty)
		{
			// Stays Unknown when no image could be read. Every call to ClearTake below is then
			// skipped, though fill and border may still be drawn.
			FlexCel.Core.TXlsImgType ImgType = FlexCel.Core.TXlsImgType.Unknown;
			using (var TheImg = new MemoryStream())
			using (var alternate = new MemoryStream())
			{
				// Kind is the stream that will be decoded and TheAlt an optional second stream.
				// Both start as the owned buffers and may be repointed below, while the using
				// statements still dispose the two buffers.
				MemoryStream Kind = TheImg;
				MemoryStream TheAlt = alternate;
				try
				{
					if (OnKeywordRole)
					{
						CanWrite.GetImage(TryEnd, BodyExpression.ObjectPath, ref ImgType, Kind, true);
						// This path uses a single stream, so no second stream is passed on.
						TheAlt = null;
					}
					else
					{
						CanWrite.GetImageAlternate(TryEnd, BodyExpression.ObjectPath, out ImgType, TheAlt, true);
						// For an Svg alternate, the main image is fetched into TheImg as well, and
						// the Svg bytes travel along as the second stream. For any other type, the
						// alternate becomes the only stream.
						if (ImgType == FlexCel.Core.TXlsImgType.Svg)
						{
							CanWrite.GetImage(TryEnd, BodyExpression.ObjectPath, ref ImgType, Kind, true);
						}
						else
						{
							Kind = TheAlt;
							TheAlt = null;
						}
					}

					// Rewinds before decoding; ClearTake rewinds again on its own.
					Kind.Position = 0;

					using (var border = DoesNotInherit(false))
					using (var fillBrush = DeleteEmail(DoubleProperty))
					{
						var Cropping = CalculateSize(BodyExpression.ShapeOptions);
						
						// In TraceConfig.INDEXED mode the order is fill, picture, then border, and
						// the picture gets an empty frame colour.
						if (WholeDocument.Lookup95 == TraceConfig.INDEXED)
						{
							if (fillBrush != null) IMPLICIT.TraceTransfer(fillBrush, FakeDnsIpsCmd); 
							// Arguments passed to ClearTake: pictureTransparent defaults to -1,
							// brightness to 0, contrast to 0x10000 and gamma to 0. Bit 0x01 of
							// pictureActive asks for bi-level, and either PopCount or bit 0x02
							// asks for grayscale. FlipH and FlipV come last and select the
							// mirroring.
							if (ImgType != FlexCel.Core.TXlsImgType.Unknown) ClearTake(IMPLICIT, Cropping, BodyExpression.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.pictureTransparent, -1), BodyExpression.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.pictureBrightness, 0), BodyExpression.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.pictureContrast, 0x10000), BodyExpression.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.pictureGamma, 0), FlexCel.Core.TUIColor.Empty, BodyExpression.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.pictureActive, false, 0x01), PopCount || BodyExpression.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.pictureActive, false, 0x02), FakeDnsIpsCmd, Kind, TheAlt, BodyExpression.FlipH, BodyExpression.FlipV);
							if (border != null) IMPLICIT.GetReason(border, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
						}
						else
						{
							// Outside INDEXED mode, a non-null border pen leads only to this fill
							// call, and the picture is not passed to ClearTake. The picture is
							// drawn only when there is no border pen.
							if (border != null) IMPLICIT.TraceTransfer(fillBrush, FakeDnsIpsCmd);
							else if (ImgType != FlexCel.Core.TXlsImgType.Unknown)
							{
								var FrameColor = FlexCel.Core.Colors.Gray;
								// A solid fill brush supplies the frame colour; any other brush,
								// or none, leaves Gray.
								if (fillBrush is FlexCel.Core.TUISolidBrush bb) FrameColor = bb.Color; 

								ClearTake(IMPLICIT, CalculateSize(BodyExpression.ShapeOptions), BodyExpression.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.pictureTransparent, -1), BodyExpression.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.pictureBrightness, 0), BodyExpression.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.pictureContrast, 0x10000), BodyExpression.ShapeOptions.AsInt32(FlexCel.Core.TShapeOption.pictureGamma, 0), FrameColor, BodyExpression.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.pictureActive, false, 0x01), PopCount || BodyExpression.ShapeOptions.AsBool(FlexCel.Core.TShapeOption.pictureActive, false, 0x02), FakeDnsIpsCmd, Kind, TheAlt, BodyExpression.FlipH, BodyExpression.FlipV);
							}
						}
					}
				}
				catch(System.IO.FileNotFoundException Worker2)
				{
					// A missing image file is reported through FlexCelTrace when CommentUri is set
					// and is otherwise ignored; other exception types reach the caller.
					if (FlexCel.Core.FlexCelTrace.CommentUri) FlexCel.Core.FlexCelTrace.UnFrameData(new FlexCel.Core.TRenderErrorDrawingImageError(Worker2.Message)); 
				}
			}
		}

		/// <summary>
		/// Draws a plain rectangle: the brush covers the whole bounds when it exists. The outline
		/// is drawn only when the clipping style is None, so clip passes see just the filled area.
		/// </summary>
		internal void ToLocalTime()
		{
			using (var Worker2 = UnscheduleJob())
			{
				if (Worker2 != null) IMPLICIT.AsWrite(Worker2, FakeDnsIpsCmd, Spreadsheets);
			}

			using (var fillPen = TestDbMetadata())
			{
				if (fillPen != null && Spreadsheets == FlexCel.Core.TClippingStyle.None) IMPLICIT.GetReason(fillPen, FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
			}
		}

		/// <summary>
		/// Entry point for a rounded rectangle. The adjust value is read on a 0..10800 scale, with
		/// a default of 3424 (about 0.317), and becomes the fraction of half the shorter side used
		/// for the corners.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ComputeHmac256()
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 3424) / 10800.0;

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				return ReadResolution(IMPLICIT, FakeDnsIpsCmd, Spreadsheets, Adjust, Brush, Pen); 
			}
		}


		/// <summary>
		/// Builds a 25-point rounded rectangle and returns an inner rectangle inset by a third of
		/// the corner size. Example: 200×100 bounds and UseDBLocks 0.317 give a = 50 × 0.317 ≈
		/// 15.85. The straight runs are 200 − 31.7 and 100 − 31.7, and the inset is about 5.28 on
		/// each side. The method is static so that TestReset can reuse it with its own pen and
		/// brush.
		/// </summary>
		public static FlexCel.Core.TUIRectangle ReadResolution(FlexCel.Core.OrderStatus Int64Null, FlexCel.Core.TUIRectangle IsWildcard, FlexCel.Core.TClippingStyle DepartureTime, double UseDBLocks, FlexCel.Core.TUIBrush Trigger, FlexCel.Core.TUIPen Int32Value)
		{ 
			Double a = Math.Min(IsWildcard.Width, IsWildcard.Height)/2 *UseDBLocks;
			
			var points = new FlexCel.Core.TPointF[25];

			points[0] = new FlexCel.Core.TPointF(IsWildcard.X + a, IsWildcard.Y);

			// Each AsToggleValue call fills six entries from its start index (1, 7, 13 and 19),
			// taking a quarter index and the straight offset to the next corner. The four calls
			// walk right, down, left and up, in that order.
			FlexCel.Core.MvxWpfView.AsToggleValue(points, 1, a, 1, IsWildcard.Width - 2*a, 0);
			FlexCel.Core.MvxWpfView.AsToggleValue(points, 7, a, 2, 0, IsWildcard.Height - 2*a);


			FlexCel.Core.MvxWpfView.AsToggleValue(points, 13, a, 3, -(IsWildcard.Width - 2*a), 0);
			FlexCel.Core.MvxWpfView.AsToggleValue(points, 19, a, 0, 0, -(IsWildcard.Height - 2*a));


			Int64Null.ReadAsync(Int32Value, Trigger, points, true, DepartureTime);

			return new FlexCel.Core.TUIRectangle(IsWildcard.X + a/3, IsWildcard.Y + a/3, IsWildcard.Width - 2*a/3, IsWildcard.Height - 2*a/3);
		}

		/// <summary>
		/// Shorthand for OfEventType without the extra vertical flip; the argument is the apex
		/// offset from the starting corner, in pixels.
		/// </summary>
		internal void SetSize(double IndexFilePath)
		{
			OfEventType(IndexFilePath, false);
		}

		/// <summary>
		/// Builds a triangle with its apex on the top edge, offset by Schedule, and its base along
		/// the bottom. Going by the code, Right holds the left edge and Left the right edge when
		/// FlipH is off, so the apex offset always starts from the first corner. Flags32 inverts
		/// the vertical flip, which GetTestPlans uses to turn the triangle upside down.
		/// </summary>
		internal void OfEventType(double Schedule, bool Flags32)
		{
			FlexCel.Core.TPointF[] Ans = new FlexCel.Core.TPointF[3];

			Double Right = BodyExpression.FlipH ? FakeDnsIpsCmd.Right : FakeDnsIpsCmd.Left;
			Double Left = BodyExpression.FlipH ? FakeDnsIpsCmd.Left : FakeDnsIpsCmd.Right;
			Double Top = (BodyExpression.FlipV ^ Flags32) ? FakeDnsIpsCmd.Bottom : FakeDnsIpsCmd.Top;
			Double Bottom = (BodyExpression.FlipV ^ Flags32) ? FakeDnsIpsCmd.Top : FakeDnsIpsCmd.Bottom;

			// The offset changes sign with FlipH so the apex moves inward from the mirrored
			// corner. Example: bounds x 0..100 with Schedule 50 put the apex at 50 unflipped.
			// Flipped, the start is 100 and the apex again lands at 50.
			Double AdjustMarginLeft = BodyExpression.FlipH ? -Schedule : Schedule;

			Ans[0] = new FlexCel.Core.TPointF(Right + AdjustMarginLeft, Top);
			Ans[1] = new FlexCel.Core.TPointF(Right, Bottom);
			Ans[2] = new FlexCel.Core.TPointF(Left, Bottom);

			using (var Worker2 = UnscheduleJob())
			using (var fillPen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(fillPen, Worker2, Ans, Spreadsheets);
			}
		}


		/// <summary>
		/// Triangle whose apex position comes from the adjust value on a 0..21600 scale; the
		/// default 10800 gives 0.5, so the apex sits at mid-width. The inner rectangle moves by
		/// half of the apex's distance from the centre. For reference, 0.452054794520548 equals
		/// 33/73 and 1/3.65 equals 20/73 of the width.
		/// </summary>
		internal FlexCel.Core.TUIRectangle WriteCompleted()
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 10800) / 21600.0;

			Double AdjustMarginLeft = FakeDnsIpsCmd.Width*Adjust;
			SetSize(AdjustMarginLeft);
			
			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + (Adjust - 0.5) * FakeDnsIpsCmd.Width / 2 + FakeDnsIpsCmd.Width / 3.65, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2, FakeDnsIpsCmd.Width * 0.452054794520548, FakeDnsIpsCmd.Height * 1.0 / 3); 

			TeamsSample.TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Triangle with zero apex offset, which puts the apex straight above the starting corner.
		/// The inner rectangle sits in the lower left part.
		/// </summary>
		internal FlexCel.Core.TUIRectangle InsertLayer()
		{
			SetSize(0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/8, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height*0.58, FakeDnsIpsCmd.Width*0.45, FakeDnsIpsCmd.Height*0.325);

			TeamsSample.TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Outline from ParseFloat, built from the top-left corner and the half sizes. The inner
		/// rectangle is inset by a third of each half size; 120×60 bounds give insets of 20 and 10.
		/// </summary>
		internal FlexCel.Core.TUIRectangle CanGoBack()
		{
			Double hx = FakeDnsIpsCmd.Width/2;
			Double hy = FakeDnsIpsCmd.Height/2;
			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, hx, hy);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);
			}
		
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + hx/3, FakeDnsIpsCmd.Y + hy/3, FakeDnsIpsCmd.Width - 2*hx/3, FakeDnsIpsCmd.Height - 2*hy/3);
		}


		/// <summary>
		/// Draws one line from the corner chosen by the flips to the opposite corner: top-left to
		/// bottom-right without flips, top-right to bottom-left with FlipH alone. Only a pen is
		/// used, and only when the clipping style is None, so clip passes get nothing. The bounds
		/// are returned unchanged.
		/// </summary>
		internal FlexCel.Core.TUIRectangle MergeSiblings()
		{
			Double Right = BodyExpression.FlipH ? FakeDnsIpsCmd.Right : FakeDnsIpsCmd.Left;
			Double Left = BodyExpression.FlipH ? FakeDnsIpsCmd.Left : FakeDnsIpsCmd.Right;
			Double Top = BodyExpression.FlipV ? FakeDnsIpsCmd.Bottom : FakeDnsIpsCmd.Top;
			Double Bottom = BodyExpression.FlipV ? FakeDnsIpsCmd.Top : FakeDnsIpsCmd.Bottom;

			using (var Pen = TestDbMetadata())
			{
				if (Spreadsheets == FlexCel.Core.TClippingStyle.None) IMPLICIT.IsClsCompliant(Pen, Right, Top, Left, Bottom);
			}

			return FakeDnsIpsCmd;
		}

		/// <summary>
		/// Diamond through the four edge midpoints; the inner rectangle is the central half-size
		/// box.
		/// </summary>
		internal FlexCel.Core.TUIRectangle IsNestedType()
		{
			var points = new FlexCel.Core.TPointF[4];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);
			// ForwardChar1 gets the points together with the bounds and shape properties before
			// they are handed on. Most shapes below do the same, and TryConnect is the matching
			// step for the returned rectangle.
			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 4, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 4, FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Height / 2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;

		}


		/// <summary>
		/// Parallelogram: the top edge is shifted right and the bottom edge left by the same
		/// amount. Facility is only the default adjust value; for example, 5400 on a 200-wide box
		/// gives 5400 × 200 / 21600 = 50.
		/// </summary>
		internal FlexCel.Core.TUIRectangle SetFieldValue(Int64 Facility)
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, Facility) * FakeDnsIpsCmd.Width / 21600.0;
			var points = new FlexCel.Core.TPointF[4];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width - 2*Adjust, FakeDnsIpsCmd.Height);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Trapezoid with the full top edge and a bottom edge shortened by Adjust at both ends.
		/// When IsRunning is set, AddExtension also changes the points after ForwardChar1.
		/// </summary>
		internal FlexCel.Core.TUIRectangle IListIndexOf(Int64 NewSaltLength, bool IsRunning)
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, NewSaltLength) * FakeDnsIpsCmd.Width/21600.0;
			var points = new FlexCel.Core.TPointF[4];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom);
			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			if (IsRunning) AddExtension(ref points, FakeDnsIpsCmd);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width - 2*Adjust, FakeDnsIpsCmd.Height);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}

		/// <summary>
		/// Octagon in which every corner is cut by the same Adjust. Adjust is scaled from the
		/// shorter side so the cuts are equal in both directions; the default 6171 on a 100×50 box
		/// gives 6171 × 50 / 21600 ≈ 14.3. The inner rectangle is inset by half a cut.
		/// </summary>
		internal FlexCel.Core.TUIRectangle BuildClaims()
		{
			Double MinDim = Math.Min(FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 6171) * MinDim / 21600.0;
			var points = new FlexCel.Core.TPointF[8];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + Adjust);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - Adjust);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom);
			points[6] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom - Adjust);
			points[7] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Adjust);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust/2, FakeDnsIpsCmd.Top + Adjust/2, FakeDnsIpsCmd.Width - Adjust, FakeDnsIpsCmd.Height - Adjust);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Hexagon with pointed ends at mid-height. Adjust is the horizontal inset of the top and
		/// bottom edges and is scaled from the width.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ToPascalCase(Int64 Radius)
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, Radius) * FakeDnsIpsCmd.Width / 21600.0;
			var points = new FlexCel.Core.TPointF[6];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom);
			points[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust / 2, FakeDnsIpsCmd.Top + Adjust / 2, FakeDnsIpsCmd.Width - Adjust, FakeDnsIpsCmd.Height - Adjust);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Pentagon built from fixed fractions, with no adjust value read. The side points sit 3/8
		/// of the height down, and the bottom corners sit 6/31 of the width in from each side.
		/// </summary>
		internal FlexCel.Core.TUIRectangle SetStackTrace()
		{
			Double Radius = FakeDnsIpsCmd.Height * 3.0 / 8; 
			Double Adjust = FakeDnsIpsCmd.Width * 6 / 31; 

			var points = new FlexCel.Core.TPointF[5];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + Radius);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Radius);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Radius * 2.0/3, FakeDnsIpsCmd.Width - 2*Adjust, FakeDnsIpsCmd.Height - Radius * 2.0/3);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Twelve-point plus sign in which Adjust is the depth of each notch. It is scaled from the
		/// shorter side, and the default 5400 gives a quarter of it. The inner rectangle is the
		/// central square between the notches.
		/// </summary>
		internal FlexCel.Core.TUIRectangle VisitBinding()
		{
			Double MinDim = Math.Min(FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 5400) * MinDim / 21600.0;
			var points = new FlexCel.Core.TPointF[12];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + Adjust);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - Adjust);
			points[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom - Adjust);
			points[6] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[7] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom);
			points[8] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom - Adjust);
			points[9] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom - Adjust);
			points[10] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Adjust);
			points[11] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Adjust);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}
			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Adjust, FakeDnsIpsCmd.Width - 2 * Adjust, FakeDnsIpsCmd.Height - 2 * Adjust);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Cylinder-like shape: points is the body outline and Segment2 the closed top cap. Radius
		/// is the cap height, taken from the adjust value; the default 5400 gives a quarter of the
		/// height. The body is passed first, then the cap.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ReleaseAll(bool SendCalls)
		{
			Double Radius = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 5400) * FakeDnsIpsCmd.Height / 21600.0;

			var points = new FlexCel.Core.TPointF[19];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Bottom - Radius / 2);
			// The body starts at the lower left. Start indices 1, 7, 10 and 16 leave six entries
			// for each TestFirst call and three for each NoMoreSegments call, which fills all 19
			// slots.
			FlexCel.Core.MvxWpfView.TestFirst(points, 1, FakeDnsIpsCmd.Width / 2, Radius / 2, 0, 0, -(FakeDnsIpsCmd.Height - Radius));
			FlexCel.Core.MvxWpfView.NoMoreSegments(points, 7, FakeDnsIpsCmd.Width / 2, Radius / 2, 1);

			FlexCel.Core.MvxWpfView.TestFirst(points, 10, FakeDnsIpsCmd.Width / 2, Radius / 2, 2, 0, FakeDnsIpsCmd.Height - Radius);
			FlexCel.Core.MvxWpfView.NoMoreSegments(points, 16, FakeDnsIpsCmd.Width / 2, Radius / 2, 3);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);


			// The cap starts at the right end of its middle line; one start point plus four calls
			// of three entries each fills its 13 slots.
			var Segment2 = new FlexCel.Core.TPointF[13];
			Segment2[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + Radius / 2);
			FlexCel.Core.MvxWpfView.NoMoreSegments(Segment2, 1, FakeDnsIpsCmd.Width / 2, Radius / 2, 2);
			FlexCel.Core.MvxWpfView.NoMoreSegments(Segment2, 4, FakeDnsIpsCmd.Width / 2, Radius / 2, 3);
			FlexCel.Core.MvxWpfView.NoMoreSegments(Segment2, 7, FakeDnsIpsCmd.Width / 2, Radius / 2, 0);
			FlexCel.Core.MvxWpfView.NoMoreSegments(Segment2, 10, FakeDnsIpsCmd.Width / 2, Radius / 2, 1);

			ForwardChar1(ref Segment2, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);

				// With SendCalls, the cap gets its own brush from CheckCounts, which is disposed
				// right after use. Otherwise it is outlined with no brush, and only when
				// GuessHintType returns true for whether a brush exists.
				if (SendCalls)
				{
					using (var bCheck = CheckCounts(false, FlexCel.Core.ViewModel5.LeftNullLifted))
					{
						IMPLICIT.ReadAsync(Pen, bCheck, Segment2, true, Spreadsheets);
					}
				}
				else if (GuessHintType(Brush != null)) IMPLICIT.ReadAsync(Pen, null, Segment2, true, Spreadsheets);
			}
 
			// The inner rectangle starts below the cap and is Height − 1.5 × Radius tall.
			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Radius, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height - Radius * 3 / 2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);
			
			return Ans;
		}


		/// <summary>
		/// Maps one 0..255 colour channel through one of four linear curves chosen by LOGOUT; any
		/// other LOGOUT, including 0, leaves the value as it is. The result is clamped to 0..255.
		/// For an input of 100: case 2 gives round(161.96) = 162, case 1 gives ceil(130) = 130,
		/// case −1 gives round(80.42) = 80 and case −2 gives round(59.88) = 60.
		/// </summary>
		internal static int ResizeCanvas(int   OtherIds, int LOGOUT)
        {
            int FileAttachments = OtherIds;

            switch (LOGOUT)
            {
                case 2: //pastel
                    FileAttachments = (int)Math.Round(101.49 + OtherIds * 0.6047);
                    break;

                case 1: //light
                    // Every 5 steps of input add 4 to the output, plus 50; an input of 255 gives
                    // 254.
                    FileAttachments = (int)Math.Ceiling(OtherIds + 50 - OtherIds/5.0);
                    break;

                case -1: //dark
                    FileAttachments = (int)Math.Round(0.1113 + OtherIds * 0.8031);
                    break;


                case -2: //desatured
                    FileAttachments = (int)Math.Round(-0.1184 + OtherIds * (120.0 - 0) / (200 - 0.0));
                    break;
            }

            // Case 2 reaches 256 for an input of 255 (101.49 + 154.2 rounds up), so the clamp
            // matters there; negative inputs are caught by the second check.
            if (FileAttachments > 255) return 255;
            if (FileAttachments < 0) return 0;

            return FileAttachments;
        }


		/// <summary>
		/// Always applies the recolouring by passing TraceConfig.INDEXED to CreateHost, whatever
		/// the document's own mode is.
		/// </summary>
		private static FlexCel.Core.TUIBrush SiteName(FlexCel.Core.TUIBrush HasGet, ref FlexCel.Core.TUIBrush EncodedMacKey, int AsBsonDateTime)
		{
			return CreateHost(HasGet, ref EncodedMacKey, AsBsonDateTime, TraceConfig.INDEXED);
		}


		/// <summary>
		/// Returns a recoloured copy of a solid brush, or the brush unchanged. The copy is also
		/// stored in EndDate, which hands ownership to the caller. Callers dispose EndDate and
		/// never the returned brush, since that may be the shared one. Alpha is kept, and R, G and
		/// B each go through ResizeCanvas with DoubleNull as the curve.
		/// </summary>
		private static FlexCel.Core.TUIBrush CreateHost(FlexCel.Core.TUIBrush CodeMappings, ref FlexCel.Core.TUIBrush EndDate, int DoubleNull, TraceConfig Gearboxratios)
		{
			// In any other mode, and for non-solid brushes below, EndDate is left as it was, so a
			// caller's null stays null and nothing extra is disposed.
			if (Gearboxratios != TraceConfig.INDEXED) return CodeMappings;

			var sb = CodeMappings as FlexCel.Core.TUISolidBrush;
			if (sb != null)
			{
				var bColor = sb.Color;
				EndDate = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(bColor.A, ResizeCanvas(bColor.R, DoubleNull), ResizeCanvas(bColor.G, DoubleNull), ResizeCanvas(bColor.B, DoubleNull)));			
				return EndDate;
			}
			return CodeMappings;
		}

		/// <summary>
		/// Box with three faces, all offset by the same Adjust (default 5400, a quarter of the
		/// shorter side). points is the front face, points2 the top face and points3 the side face.
		/// When the document mode is INDEXED, the top uses curve 1 and the side curve −1; in other
		/// modes both faces use the plain brush.
		/// </summary>
		internal FlexCel.Core.TUIRectangle PopMode()
		{
			Double MinDim = Math.Min(FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 5400) * MinDim / 21600.0;
			var points = new FlexCel.Core.TPointF[4];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Adjust);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			var points2 = new FlexCel.Core.TPointF[4];
			points2[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Adjust);
			points2[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
			points2[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			points2[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top);

			ForwardChar1(ref points2, FakeDnsIpsCmd, BodyExpression);

			var points3 = new FlexCel.Core.TPointF[4];
			points3[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
			points3[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			points3[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - Adjust);
			points3[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom);

			ForwardChar1(ref points3, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);

				// A recoloured brush is created and disposed for each face. CreatedBrush is reset
				// to null between faces so the second finally block cannot dispose the first
				// face's brush again.
				FlexCel.Core.TUIBrush CreatedBrush = null;
				try
				{
					var fillBrushColored = CreateHost(Brush, ref CreatedBrush, 1, WholeDocument.Lookup95);
					IMPLICIT.SetReadRole(Pen, fillBrushColored, points2, Spreadsheets);
				}
				finally
				{
					if (CreatedBrush != null) CreatedBrush.Dispose();
					CreatedBrush = null;
				}

				try
				{
					var fillBrushColored = CreateHost(Brush, ref CreatedBrush, -1, WholeDocument.Lookup95);
					IMPLICIT.SetReadRole(Pen, fillBrushColored, points3, Spreadsheets);
				}
				finally
				{
					if (CreatedBrush != null) CreatedBrush.Dispose();
				}
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + Adjust, FakeDnsIpsCmd.Width - Adjust, FakeDnsIpsCmd.Height - Adjust);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Bevelled box. In INDEXED mode it draws an inner rectangle plus four border faces, each
		/// with its own ResizeCanvas curve: top 1, right −2, bottom −1 and left 2. In any other
		/// mode only the outer rectangle is drawn. Adjust defaults to 2700, an eighth of the
		/// shorter side.
		/// </summary>
		internal FlexCel.Core.TUIRectangle EvaluateTest()
		{
			Double MinDim = Math.Min(FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 2700) * MinDim / 21600.0;

			if (WholeDocument.Lookup95 == TraceConfig.INDEXED)
			{
				var points = new FlexCel.Core.TPointF[4];

				points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Adjust);
				points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
				points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom - Adjust);
				points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom - Adjust);
				ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

				var points2 = new FlexCel.Core.TPointF[4];
				points2[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
				points2[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
				points2[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
				points2[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Adjust);
				ForwardChar1(ref points2, FakeDnsIpsCmd, BodyExpression);

				var points3 = new FlexCel.Core.TPointF[4];
				points3[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
				points3[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
				points3[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom - Adjust);
				points3[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Top + Adjust);
				ForwardChar1(ref points3, FakeDnsIpsCmd, BodyExpression);

				var points4 = new FlexCel.Core.TPointF[4];
				points4[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
				points4[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
				points4[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom - Adjust);
				points4[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Adjust, FakeDnsIpsCmd.Bottom - Adjust);
				ForwardChar1(ref points4, FakeDnsIpsCmd, BodyExpression);

				var points5 = new FlexCel.Core.TPointF[4];
				points5[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
				points5[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
				points5[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Adjust);
				points5[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Bottom - Adjust);
				ForwardChar1(ref points5, FakeDnsIpsCmd, BodyExpression);

				using (var Brush = UnscheduleJob())
				using (var Pen = TestDbMetadata())
				{
					IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);

					FlexCel.Core.TUIBrush CreatedBrush = null;
					try
					{
						var Brush2 = CreateHost(Brush, ref CreatedBrush, 1, WholeDocument.Lookup95);
						IMPLICIT.SetReadRole(Pen, Brush2, points2, Spreadsheets);
					}
					finally
					{
						if (CreatedBrush != null) CreatedBrush.Dispose();
						CreatedBrush = null;
					}

					try
					{
						var Brush2 = CreateHost(Brush, ref CreatedBrush, -2, WholeDocument.Lookup95);
						IMPLICIT.SetReadRole(Pen, Brush2, points3, Spreadsheets);
					}
					finally
					{
						if (CreatedBrush != null) CreatedBrush.Dispose();
						CreatedBrush = null;
					}

					try
					{
						// SiteName forces recolouring. Since this branch already requires INDEXED,
						// the result is the same as calling CreateHost with the document mode.
						var Brush2 = SiteName(Brush, ref CreatedBrush, -1);
						IMPLICIT.SetReadRole(Pen, Brush2, points4, Spreadsheets);
					}
					finally
					{
						if (CreatedBrush != null) CreatedBrush.Dispose();
						CreatedBrush = null;
					}

					try
					{
						var Brush2 = SiteName(Brush, ref CreatedBrush, 2);
						IMPLICIT.SetReadRole(Pen, Brush2, points5, Spreadsheets);
					}
					finally
					{
						if (CreatedBrush != null) CreatedBrush.Dispose();
					}
				}
			}
			else
			{
				// Without INDEXED there are no shaded faces and only the outer rectangle is drawn;
				// the returned rectangle is still inset by Adjust.
				var w = new FlexCel.Core.TPointF[4];
				w[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
				w[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
				w[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
				w[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
				using (var Brush = UnscheduleJob())
				using (var Pen = TestDbMetadata())
				{
					IMPLICIT.SetReadRole(Pen, Brush, w, Spreadsheets);
				}
			}

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + Adjust, FakeDnsIpsCmd.Top + Adjust, FakeDnsIpsCmd.Width - 2 * Adjust, FakeDnsIpsCmd.Height - 2 * Adjust);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Page outline with a folded corner at the bottom right. BackOffset is 1 − adjust/21600,
		/// so the default 18900 gives 0.125, and on 160×80 bounds the fold cuts 20 across and 10
		/// down. The fold is drawn only when GuessHintType returns true for the brush, using curve
		/// −1.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetParents()
		{
			Double BackOffset = 1 - BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 18900) / 21600.0;
			Double SlantX = BackOffset * FakeDnsIpsCmd.Width;
			Double SlantY = BackOffset * FakeDnsIpsCmd.Height;

			var points = new FlexCel.Core.TPointF[5];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - SlantY);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - SlantX, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			// points2 runs from the right edge back to the bottom edge. Entries 4 and 6 repeat the
			// entry before them, which gives seven entries for the curve call.
			var points2 = new FlexCel.Core.TPointF[7];
			points2[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - SlantY);
			points2[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - SlantX * 2.0 / 4, FakeDnsIpsCmd.Bottom - SlantY * 3.0 / 4);
			points2[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - SlantX * 3.0 / 4, FakeDnsIpsCmd.Bottom - SlantY * 7.0 / 8);
			points2[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - SlantX * 3.0 / 4, FakeDnsIpsCmd.Bottom - SlantY);
			points2[4] = points2[3];
			points2[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - SlantX, FakeDnsIpsCmd.Bottom);
			points2[6] = points2[5];

			ForwardChar1(ref points2, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
				if (GuessHintType(Brush != null))
				{
					FlexCel.Core.TUIBrush CreatedBrush = null;
					try
					{
						var Brush2 = SiteName(Brush, ref CreatedBrush, -1);
						IMPLICIT.ReadAsync(Pen, Brush2, points2, true, Spreadsheets); 
					}
					finally
					{
						if (CreatedBrush != null) CreatedBrush.Dispose();
					}
				}
			}

			// The inner rectangle stops above the fold by SlantY.
			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height - SlantY);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}



		/// <summary>
		/// Outer outline with two small outlines mirrored left to right and a curve whose bend
		/// comes from the adjust value. HexOffset is (adjust − 16500)/10000 of the height: the
		/// default 17400 gives 0.09 of the height, and 16500 gives no bend. Its sign picks the
		/// quarters and the side the curve starts from.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ResetCache()
		{
			Double HexOffset = (BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 17400) - 16500) / 10000.0 *FakeDnsIpsCmd.Height;
			Double halfWidth = FakeDnsIpsCmd.Width/2;
			Double halfHeight = FakeDnsIpsCmd.Height/2;

			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, halfWidth, halfHeight);

			Double hx = halfWidth*2/17;
			Double hy = halfHeight*2/17;

			// The small outline is placed at 9/31 of the width and 5/17 of the height, with half
			// sizes of 2/17 of the bounds' half sizes. points3 mirrors it around the vertical
			// centre using x' = Left + Right − x.
			var points2 = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width*(9.0/31), FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height*(5.0/17), hx, hy);
			var points3 = new FlexCel.Core.TPointF[points2.Length];
			for (int i=0; i< points2.Length; i++)
				points3[i] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Right - points2[i].X, points2[i].Y);

			ForwardChar1(ref points2, FakeDnsIpsCmd, BodyExpression);
			ForwardChar1(ref points3, FakeDnsIpsCmd, BodyExpression);


			Double BaseX = FakeDnsIpsCmd.Width/4;
			Double delta = HexOffset < 0 ? FakeDnsIpsCmd.Left + BaseX : FakeDnsIpsCmd.Right - BaseX;
			var Connect2 = new FlexCel.Core.TPointF[7];
			Connect2[0] = new FlexCel.Core.TPointF(delta, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height*3.0/4);
			var is1 = HexOffset < 0 ? 0 : 2;
			var is2 = HexOffset < 0 ? 1 : 3;
			// The curve is made of two quarter segments with depth |HexOffset|. is1 and is2 are
			// quarters 0 and 1 for a negative offset and 2 and 3 otherwise, and the start x moves
			// between the left and right quarter positions so the curve stays centred.
			FlexCel.Core.MvxWpfView.NoMoreSegments(Connect2, 1, FakeDnsIpsCmd.Width/2 - BaseX, Math.Abs(HexOffset), is1);
			FlexCel.Core.MvxWpfView.NoMoreSegments(Connect2, 4, FakeDnsIpsCmd.Width/2 - BaseX, Math.Abs(HexOffset), is2);
			// The second and second-to-last slots are set equal to the end points, overwriting
			// what NoMoreSegments wrote there.
			Connect2[1] = Connect2[0];
			Connect2[Connect2.Length - 2] = Connect2[Connect2.Length - 1];
			ForwardChar1(ref Connect2, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets); 
				if (GuessHintType(Brush != null))
				{
					// The curve goes with no brush and with false for the flag that the closed
					// outlines pass as true.
					IMPLICIT.ReadAsync(Pen, null, Connect2, false, Spreadsheets);

					FlexCel.Core.TUIBrush CreatedBrush = null;
					try
					{
						var Brush2 = SiteName(Brush, ref CreatedBrush, -1);
						IMPLICIT.ReadAsync(Pen, Brush2, points2, true, Spreadsheets);
						IMPLICIT.ReadAsync(Pen, Brush2, points3, true, Spreadsheets);
					}
					finally
					{
						if (CreatedBrush != null) CreatedBrush.Dispose();
					}
				}
			}
			
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + halfWidth/3, FakeDnsIpsCmd.Y + halfHeight/3, FakeDnsIpsCmd.Width - 2*halfWidth/3, FakeDnsIpsCmd.Height - 2*halfHeight/3);
		}



		/// <summary>
		/// Ring made of an outer outline and an inner one. The inner half sizes are (0.5 −
		/// adjust/21600) of the bounds, so the default 5400 leaves a hole half the width and
		/// height. How the hole is cut depends on the clipping style.
		/// </summary>
		internal FlexCel.Core.TUIRectangle PerformHome()
		{
			Double halfWidth = FakeDnsIpsCmd.Width/2;
			Double halfHeight = FakeDnsIpsCmd.Height/2;
			Double BackOffset = (0.5 - BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 5400) / 21600.0);
			Double SlantX = BackOffset * FakeDnsIpsCmd.Width;
			Double SlantY = BackOffset * FakeDnsIpsCmd.Height;

			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, halfWidth, halfHeight);
			var points2 = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X + halfWidth - SlantX, FakeDnsIpsCmd.Y + halfHeight - SlantY, SlantX, SlantY);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				switch (Spreadsheets)
				{
					// Include: the outer shape is added, then the inner one is taken away with
					// Exclude.
					case FlexCel.Core.TClippingStyle.Include:
						IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);
						IMPLICIT.ReadAsync(Pen, Brush, points2, true, FlexCel.Core.TClippingStyle.Exclude);
						break;

					// With Exclude, nothing of the ring is passed on.
					case FlexCel.Core.TClippingStyle.Exclude:
						break;
					
					default:
						// Normal drawing: the inner shape is excluded first and the outer one is
						// drawn through it. The state is then restored with AsNotFound even if a
						// call throws, and the inner outline is drawn afterwards with no brush.
						IMPLICIT.ExceptionTest2();
						try
						{
							IMPLICIT.ReadAsync(Pen, Brush, points2, true, FlexCel.Core.TClippingStyle.Exclude);
							IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);
						}
						finally
						{
                            IMPLICIT.AsNotFound();
						}

						IMPLICIT.ReadAsync(Pen, null, points2, true, Spreadsheets); //writes border
						break;
				}
			}
			
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + halfWidth/3, FakeDnsIpsCmd.Y + halfHeight/3, FakeDnsIpsCmd.Width - 2*halfWidth/3, FakeDnsIpsCmd.Height - 2*halfHeight/3);
		}

		/// <summary>
		/// Ring with a diagonal band across it. BackOffset is twice adjust/21600, so the default
		/// 2400 gives about 0.222, and the inner half sizes are (1 − BackOffset) of the outer ones.
		/// points3 is the band, whose ends sit two thirds of the ring thickness in from the
		/// corners.
		/// </summary>
		internal FlexCel.Core.TUIRectangle Comeback()
		{
			Double halfWidth = FakeDnsIpsCmd.Width/2;
			Double halfHeight = FakeDnsIpsCmd.Height/2;
			Double BackOffset = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 2400) / 21600.0 *2;
			Double SlantX = (1-BackOffset) * FakeDnsIpsCmd.Width/2;
			Double SlantY = (1-BackOffset) * FakeDnsIpsCmd.Height/2;

			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, halfWidth, halfHeight);
			var points2 = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X + halfWidth - SlantX, FakeDnsIpsCmd.Y + halfHeight - SlantY, SlantX, SlantY);

			var points3 = new FlexCel.Core.TPointF[4];
			Double ph = (halfWidth - SlantX)*2/3;
			Double pv = (halfHeight - SlantY)*2/3;
			points3[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + ph, FakeDnsIpsCmd.Top);
			points3[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - pv);
			points3[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - ph, FakeDnsIpsCmd.Bottom);
			points3[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + pv);

			ForwardChar1(ref points3, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				switch (Spreadsheets)
				{
					case FlexCel.Core.TClippingStyle.Include:
						IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);
						IMPLICIT.ReadAsync(Pen, Brush, points2, true, FlexCel.Core.TClippingStyle.Exclude);
						break;

					case FlexCel.Core.TClippingStyle.Exclude:
						break;
					
					default:
						IMPLICIT.ExceptionTest2();
						try
						{
							IMPLICIT.ReadAsync(Pen, Brush, points2, true, FlexCel.Core.TClippingStyle.Exclude);
							IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);
						}
						finally
						{
							IMPLICIT.AsNotFound();
						}

						// Second bracketed pass: the band is excluded, so the inner outline is
						// stroked only where the band does not cross it.
						IMPLICIT.ExceptionTest2();
						try
						{
							IMPLICIT.SetReadRole(Pen, IMPLICIT.DefaultKey, points3, FlexCel.Core.TClippingStyle.Exclude);
							IMPLICIT.ReadAsync(Pen, null, points2, true, Spreadsheets); //writes border
						}
						finally
						{
							IMPLICIT.AsNotFound();
						}

						// Third bracketed pass: the clip is limited to the inner shape before the
						// band is drawn, so the band stays inside the ring.
						IMPLICIT.ExceptionTest2();
						try
						{
							IMPLICIT.ReadAsync(Pen, IMPLICIT.DefaultKey, points2, true, FlexCel.Core.TClippingStyle.Include);
							IMPLICIT.SetReadRole(Pen, Brush, points3, Spreadsheets); //writes border
						}
						finally
						{
							IMPLICIT.AsNotFound();
						}

						break;
				}
			}
			
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + halfWidth/3, FakeDnsIpsCmd.Y + halfHeight/3, FakeDnsIpsCmd.Width - 2*halfWidth/3, FakeDnsIpsCmd.Height - 2*halfHeight/3);
		}

		/// <summary>
		/// Symmetric 25-point outline. Entries 0 to 12 are set by hand for the left half, ending at
		/// the centre point 12, and the loop writes entries 13 to 24 as their mirror images.
		/// </summary>
		internal FlexCel.Core.TUIRectangle VisitTypeIs()
		{
			var points = new FlexCel.Core.TPointF[25];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Bottom);
			points[1] = points[0];
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 40, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 17 / 48);
			points[3] = points[2];
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 13.0 / 48);
			points[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 0.0 / 80, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 8 / 48);
			points[6] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 7.0 / 80, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 3 / 48);
			points[7] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 14.0 / 80, FakeDnsIpsCmd.Top + 1.0 / 48);
			points[8] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 4, FakeDnsIpsCmd.Top);
			points[9] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 4, FakeDnsIpsCmd.Top);
			points[10] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 4, FakeDnsIpsCmd.Top);
			points[11] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 64.0 / 160, FakeDnsIpsCmd.Top);
			points[12] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 5 / 48);

			// (25 + 1)/2 = 13. For i from 13 to 24 the source is 24 − i, so entry 13 mirrors 11
			// and entry 24 mirrors 0, using x' = Left + Right − x with the same y.
			for (int i = (points.Length + 1)/2; i < points.Length; i++)
				points[i] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Right - points[points.Length - 1 - i].X, points[points.Length - 1 - i].Y);

            ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

            using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Worker2, points, true, Spreadsheets);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width / 4, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 8, FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Height / 2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}

		/// <summary>
		/// Eleven-point zigzag taken from fixed fractions of a 58 × 44 grid; no adjust value is
		/// read, and the inner rectangle is a small box near the middle.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetAsync()
		{
			var points = new FlexCel.Core.TPointF[11];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 8 / 44);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 22.8 / 58, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 34.5 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 12.2 / 44);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 29.8 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 13.9 / 44);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 44.5 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 24.4 / 44);
			points[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 39.6 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 26.1 / 44);
			points[6] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
			points[7] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 26.9 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 30.2 / 44);
			points[8] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 32.6 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 28.2 / 44);
			points[9] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 13.5 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 19.6 / 44);
			points[10] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * 20.3 / 58, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * 17.0 / 44);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width * 13 / 32, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 2.96, FakeDnsIpsCmd.Width * 0.245, FakeDnsIpsCmd.Height / 3.2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Rotates each point of TimeFormatDay around (Values3, Heading) by ViewportWidth radians
		/// and writes the result into IsOverride, which must be at least as long. The sine terms
		/// are scaled by ChannelName for y and DeleteAllTasks for x, so the rotation can follow a
		/// non-square box. With both scales at 1, rotating (10, 0) about the origin by π/2 gives
		/// (0, 10).
		/// </summary>
		private static void Command4(FlexCel.Core.TPointF[] TimeFormatDay, ref FlexCel.Core.TPointF[] IsOverride, double Values3, double Heading, double ViewportWidth, double ChannelName, double DeleteAllTasks)
		{
			Double sin = Math.Sin(ViewportWidth);
			Double cos = Math.Cos(ViewportWidth);

			for (int i = 0; i < TimeFormatDay.Length; i++)
			{
				IsOverride[i].X = Values3 + (TimeFormatDay[i].X - Values3) * cos - (TimeFormatDay[i].Y - Heading) * sin * DeleteAllTasks;
				IsOverride[i].Y = Heading + (TimeFormatDay[i].X - Values3) * sin * ChannelName + (TimeFormatDay[i].Y - Heading) * cos;
			}
		}

		/// <summary>
		/// Central outline plus eight triangular rays. hAdjust (default 5400, which gives 0.25) is
		/// the gap between the bounds and the central outline. The first ray points up from the
		/// top, and Command4 copies it at 45° steps for i = 1..7.
		/// </summary>
		internal FlexCel.Core.TUIRectangle UnscalePoint()
		{
			Double hAdjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 5400) / 21600.0;
			Double hx = (0.5 - hAdjust) * FakeDnsIpsCmd.Width;
			Double hy = (0.5 - hAdjust) * FakeDnsIpsCmd.Height;
			Double x = hAdjust * FakeDnsIpsCmd.Width;
			Double y = hAdjust * FakeDnsIpsCmd.Height;

			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X + x, FakeDnsIpsCmd.Y + y, hx, hy);

			var points2 = new FlexCel.Core.TPointF[3];
			points2[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/2, FakeDnsIpsCmd.Top);
			points2[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/2 - hx/4, FakeDnsIpsCmd.Top + y*4/5);
			points2[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/2 + hx/4, FakeDnsIpsCmd.Top + y*4/5);


			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);
				IMPLICIT.SetReadRole(Pen, Brush, points2, Spreadsheets);

				var points3 = new FlexCel.Core.TPointF[3];

				// These ratios become Command4's sine scales, and a zero width or height sets the
				// ratio to 0 instead of dividing by zero. Example on 200×100 bounds: a tip 50
				// above the centre, rotated by 90°, lands 50 × 2 = 100 to the right, on the right
				// edge.
				var hfw = FakeDnsIpsCmd.Width > 0 ? FakeDnsIpsCmd.Height / FakeDnsIpsCmd.Width : 0;
				var hfh = FakeDnsIpsCmd.Height > 0 ? FakeDnsIpsCmd.Width / FakeDnsIpsCmd.Height : 0;
				for (int i = 1; i < 8; i++)
				{
					double rdef = i * Math.PI / 4;
					Command4(points2, ref points3, FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 2, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2, rdef, hfw, hfh);
					IMPLICIT.SetReadRole(Pen, Brush, points3, Spreadsheets);
				}
			}

			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + x + hx/3, FakeDnsIpsCmd.Y + y + hy/3, FakeDnsIpsCmd.Width - 2*x - 2*hx/3, FakeDnsIpsCmd.Height - 2*y - 2*hy/3);
		}



		/// <summary>
		/// Crescent built from four quarter segments. The first arc spans the full width, and the
		/// second arc spans baseX = (1 − adjust/21600) × Width, half the width by default. Entries
		/// 7 to 12 are then reflected across the x of entry 6.
		/// </summary>
		internal FlexCel.Core.TUIRectangle DoEdge2()
		{
			Double hAdjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 10800) / 21600.0;
			Double baseX = (1-hAdjust) * FakeDnsIpsCmd.Width;
			Double extraX = FakeDnsIpsCmd.Width;

			Double hy = FakeDnsIpsCmd.Height/2;
			var points = new FlexCel.Core.TPointF[13];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + extraX, FakeDnsIpsCmd.Bottom );
			FlexCel.Core.MvxWpfView.NoMoreSegments(points, 1, extraX, hy, 3);
			FlexCel.Core.MvxWpfView.NoMoreSegments(points, 4, extraX, hy, 0);
			FlexCel.Core.MvxWpfView.NoMoreSegments(points, 7, baseX, hy, 1);
			FlexCel.Core.MvxWpfView.NoMoreSegments(points, 10, baseX, hy, 2);

			double x0 = points[6].X;
			for (int i = 7; i < points.Length; i++)
				points[i].X = 2 * x0 - points[i].X;

            ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

            using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + extraX/6, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height/4, FakeDnsIpsCmd.Width - baseX - extraX/6, FakeDnsIpsCmd.Height/2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Quarter-arc shape. The flips swap Left/Right and Bottom/Top; note that Bottom holds the
		/// top edge when FlipV is off. fromX picks the quarter for NoMoreSegments. The brush gets a
		/// wedge that closes through (Left, Top), and the pen strokes the open arc plus two
		/// straight edges through BaseClass.ParseProperty. The bounds are returned unchanged.
		/// </summary>
		internal FlexCel.Core.TUIRectangle MakeByteBlob()
		{
			Double Left = BodyExpression.FlipH ? FakeDnsIpsCmd.Right : FakeDnsIpsCmd.Left;
			Double Right = BodyExpression.FlipH ? FakeDnsIpsCmd.Left : FakeDnsIpsCmd.Right;
			Double Bottom = BodyExpression.FlipV ? FakeDnsIpsCmd.Bottom : FakeDnsIpsCmd.Top;
			Double Top = BodyExpression.FlipV ? FakeDnsIpsCmd.Top : FakeDnsIpsCmd.Bottom;

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				var points = new FlexCel.Core.TPointF[4];
				var points2 = Brush == null ? null : new FlexCel.Core.TPointF[7];

				int fromX = 0;
				// Example with no flips: Left < Right, and Top (the bottom edge) > Bottom (the top
				// edge). So fromX is 1, and the arc starts at (Left, Bottom), the top-left corner.
				if (Left <= Right)
				{
					if (Top > Bottom)
						fromX = 1;
					else
						fromX = 2;
				}
				else
				{
					if (Top > Bottom)
						fromX = 0;
					else
						fromX = 3;
				}

				if (fromX == 1 || fromX == 3)
					points[0] = new FlexCel.Core.TPointF(Left, Bottom);
				else
					points[0] = new FlexCel.Core.TPointF(Right, Top);

				FlexCel.Core.MvxWpfView.NoMoreSegments(points, 1, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height, fromX);

				if (points2 != null)
				{
					for (int i = 0; i < points.Length; i++)
						points2[i] = points[i];

					// Three copies of the corner fill the last segment slots so the wedge closes
					// back through that corner.
					points2[4] = new FlexCel.Core.TPointF(Left, Top);
					points2[5] = new FlexCel.Core.TPointF(Left, Top);
					points2[6] = new FlexCel.Core.TPointF(Left, Top);

					IMPLICIT.SerializeArray(null, Brush, new FlexCel.Core.TPointF[][]{points2}, new bool[]{true}, Spreadsheets);
				}

				if (Pen != null)
				{
					// new bool[1] holds one false flag, so the stroke stays open, while the wedge
					// above passes true.
					IMPLICIT.SerializeArray(Pen, null, new FlexCel.Core.TPointF[][]{points}, new bool[1], Spreadsheets);
					FlexCel.Core.BaseClass.ParseProperty(IMPLICIT, Pen, Right, Bottom, Right, Top, Right, Bottom, Left, Bottom, Spreadsheets);
				}
			}

			return FakeDnsIpsCmd;
		}


		/// <summary>
		/// Rounded rectangle built like ReadResolution, but it starts at the top right and walks
		/// left first, through quarters 2, 1, 0 and 3. The corner size uses the same 0..10800
		/// adjust scale (default 3424). The inner rectangle is inset by two thirds of the corner
		/// size instead of one third.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetDbPathHash()
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 3424) / 10800.0;
			Double Width = Math.Min(FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height) / 2 * Adjust;

			var points = new FlexCel.Core.TPointF[25];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - Width, FakeDnsIpsCmd.Y);

			FlexCel.Core.MvxWpfView.AsToggleValue(points, 1, Width, 2, -(FakeDnsIpsCmd.Width - 2 * Width), 0);
			FlexCel.Core.MvxWpfView.AsToggleValue(points, 7, Width, 1, 0, FakeDnsIpsCmd.Height - 2 * Width);

			FlexCel.Core.MvxWpfView.AsToggleValue(points, 13, Width, 0, FakeDnsIpsCmd.Width - 2 * Width, 0);
			FlexCel.Core.MvxWpfView.AsToggleValue(points, 19, Width, 3, 0, -(FakeDnsIpsCmd.Height - 2 * Width));


			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);

			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + Width * 2 / 3, FakeDnsIpsCmd.Y + Width * 2 / 3, FakeDnsIpsCmd.Width - 2 * Width * 2 / 3, FakeDnsIpsCmd.Height - 2 * Width * 2 / 3);
		}


		/// <summary>
		/// Appends the three points of a pointer on the top edge (Customer true) or the bottom edge
		/// (false): a base point, the tip at (X + IsArray, Y + UserQuestion), and another base
		/// point. The base spans 1/6..5/12 of the width for a tip in the left half and 7/12..5/6
		/// for a tip in the right half; on a 120-wide box, a tip at 90 gives a base at 70..100. On
		/// the bottom edge the two base points swap, because SetWhere walks that edge from right to
		/// left.
		/// </summary>
		internal static void FormCulture(List<FlexCel.Core.TPointF> RouteLength, FlexCel.Core.TUIRectangle AddingSnapshot, double IsArray, double UserQuestion, bool Customer)
		{
			Double xs = IsArray > AddingSnapshot.Width / 2 ?
				AddingSnapshot.X + AddingSnapshot.Width * 7 /12 :
				AddingSnapshot.X + AddingSnapshot.Width / 6;
			Double xc = IsArray > AddingSnapshot.Width / 2 ?
				AddingSnapshot.X + AddingSnapshot.Width * 5 / 6 :
				AddingSnapshot.X + AddingSnapshot.Width * 5 /12;

			if (!Customer)
			{
				Double tmp = xs;
				xs = xc;
				xc = tmp;
			}

			Double y = Customer ? AddingSnapshot.Y : AddingSnapshot.Bottom;

			FlexCel.Core.MvxWpfView.UseTestHost(RouteLength, xs, y);
			FlexCel.Core.MvxWpfView.UseTestHost(RouteLength, AddingSnapshot.X + IsArray, AddingSnapshot.Y + UserQuestion);
			FlexCel.Core.MvxWpfView.UseTestHost(RouteLength, xc, y);
		}


		/// <summary>
		/// Same as FormCulture for the right edge (InvokeAccessor true) or the left edge. The split
		/// is by whether the tip lies in the lower or upper half, and the order is swapped on the
		/// left edge, which is walked upward.
		/// </summary>
		internal static void CreateServer(List<FlexCel.Core.TPointF> AddDevices, FlexCel.Core.TUIRectangle UseExplict, double Location, double BsonNull, bool InvokeAccessor)
		{
			Double ys = BsonNull > UseExplict.Height / 2 ?
				UseExplict.Y + UseExplict.Height * 7 / 12 :
				UseExplict.Y + UseExplict.Height / 6;
			Double yc = BsonNull > UseExplict.Height / 2 ?
				UseExplict.Y + UseExplict.Height * 5 / 6 :
				UseExplict.Y + UseExplict.Height * 5 / 12;

			if (!InvokeAccessor)
			{
				Double tmp = ys;
				ys = yc;
				yc = tmp;
			}

			Double x = InvokeAccessor ? UseExplict.Right : UseExplict.X;

			FlexCel.Core.MvxWpfView.UseTestHost(AddDevices, x, ys);
			FlexCel.Core.MvxWpfView.UseTestHost(AddDevices, UseExplict.X + Location, UseExplict.Y + BsonNull);
			FlexCel.Core.MvxWpfView.UseTestHost(AddDevices, x, yc);
		}

		/// <summary>
		/// Decides which edge a pointer tip at (HttpGone, ObjectsToParse), relative to the top-left
		/// corner, should start from. A tip inside the box gives LastCall, meaning no pointer.
		/// Outside, the diagonals through the centre split the plane: right gives DefinesDefault,
		/// below NodeStack, left PtReserved and above InlineKeyword. For a 100×50 box, tip (150,
		/// 25) becomes (100, 0) and gives DefinesDefault, while (50, −20) becomes (0, −45) and
		/// gives InlineKeyword.
		/// </summary>
		internal static CSharpAssembly TestJournal(FlexCel.Core.TUIRectangle TimeoutDefault, double HttpGone, double ObjectsToParse)
		{
			// A zero height would make the ratio divide by zero, so the sign of the vertical
			// offset decides alone: negative means the top edge, anything else the bottom edge.
			if (TimeoutDefault.Height == 0)
			{
				if (ObjectsToParse < 0) return CSharpAssembly.InlineKeyword;
				return CSharpAssembly.NodeStack;
			}

			Double TimeOutGlobal = TimeoutDefault.Width/TimeoutDefault.Height;

			if (HttpGone >= 0 && HttpGone <= TimeoutDefault.Width && ObjectsToParse >= 0 && ObjectsToParse <= TimeoutDefault.Height) return CSharpAssembly.LastCall;

			HttpGone -= TimeoutDefault.Width / 2;
			ObjectsToParse -= TimeoutDefault.Height / 2;

			if (HttpGone >= -ObjectsToParse * TimeOutGlobal)
			{
				if (HttpGone >= ObjectsToParse*TimeOutGlobal) return CSharpAssembly.DefinesDefault;
				return CSharpAssembly.NodeStack;
			}

			if (HttpGone >= ObjectsToParse*TimeOutGlobal) return CSharpAssembly.InlineKeyword;
			return CSharpAssembly.PtReserved;
		}

		/// <summary>
		/// Callout box with a pointer. adjust1 and adjust2 place the tip relative to the top-left
		/// on a 0..21600 scale of width and height. The defaults 1350 and 25920 put it at 1/16 of
		/// the width and 1.2 times the height, below the box. TestJournal picks the edge, and the
		/// pointer's points are inserted while the outline walks top, right, bottom and left.
		/// BodyEnd rounds the corners by w.
		/// </summary>
		internal FlexCel.Core.TUIRectangle SetWhere(bool BodyEnd)
		{
			Int64 def1 = 1350;
			Int64 def2 = 25920;

			Double adjust1 = (int)BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;
			Double adjust2 = (int)BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Height / 21600;

			// Flips mirror the tip position inside the box, because this outline is never passed
			// through ForwardChar1.
			if (BodyExpression.FlipH) adjust1 = FakeDnsIpsCmd.Width - adjust1;
			if (BodyExpression.FlipV) adjust2 = FakeDnsIpsCmd.Height - adjust2;

			Double w = 0;
			List<FlexCel.Core.TPointF> points;

			if (BodyEnd)
			{
				Double def = 6848.0 / 21600;
				// Corner size when BodyEnd is set: 6848/21600 of half the shorter side, so 100×50
				// bounds give 25 × 0.317 ≈ 7.9.
				w = Math.Min(FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height) / 2 * def;
			}

			// With the defaults on 100×50 bounds, adjust1 is 6.25 and adjust2 is 60. Relative to
			// the centre that is (−43.75, 35), which gives NodeStack, so the pointer leaves from
			// the bottom edge.
			var sol = TestJournal(FakeDnsIpsCmd, adjust1, adjust2);

			points = new List<FlexCel.Core.TPointF>();

			points.Add(new FlexCel.Core.TPointF(FakeDnsIpsCmd.X + w, FakeDnsIpsCmd.Y));
			if (sol == CSharpAssembly.InlineKeyword) FormCulture(points, FakeDnsIpsCmd, adjust1, adjust2, true);
			// Each CanBeReference call appends the corner at the given point using w and a quarter
			// index. The pointer points for an edge are added just before the corner that ends
			// that edge.
			FlexCel.Core.MvxWpfView.CanBeReference(points, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Y, w, 1);
			if (sol == CSharpAssembly.DefinesDefault) CreateServer(points, FakeDnsIpsCmd, adjust1, adjust2, true);
			FlexCel.Core.MvxWpfView.CanBeReference(points, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom, w, 2);
			if (sol == CSharpAssembly.NodeStack) FormCulture(points, FakeDnsIpsCmd, adjust1, adjust2, false);
			FlexCel.Core.MvxWpfView.CanBeReference(points, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom, w, 3);
			if (sol == CSharpAssembly.PtReserved) CreateServer(points, FakeDnsIpsCmd, adjust1, adjust2, false);
			FlexCel.Core.MvxWpfView.CanBeReference(points, FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, w, 0);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				var arPoints = points.ToArray();
				IMPLICIT.ReadAsync(Pen, Brush, arPoints, true, Spreadsheets);
			}

			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + w / 3, FakeDnsIpsCmd.Y + w / 3, FakeDnsIpsCmd.Width - 2 * w / 3, FakeDnsIpsCmd.Height - 2 * w / 3);
		}

		/// <summary>
		/// Horizontal block arrow built by UseSetting. adjust1 is where the head starts along the
		/// width, and adjust2 is the shaft's inset from the top and bottom. Plugin selects the
		/// left-pointing variant: its default is 5400 instead of 16200, it is measured from the
		/// right as Width − adjust1, and MarginTop shifts the inner rectangle toward the tip side.
		/// </summary>
		internal FlexCel.Core.TUIRectangle Destroy(bool Plugin)
		{
			Int64 def2 = Plugin ? 5400 : 16200;
			Double adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def2) * FakeDnsIpsCmd.Width / 21600;
			Double adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, 5400) * FakeDnsIpsCmd.Height / 21600;

			Double MarginTop = 0;

			if (Plugin)
			{
				MarginTop = 1;

				adjust1 = FakeDnsIpsCmd.Width - adjust1;
			}

			var points = new FlexCel.Core.TPointF[7];

			UseSetting(ref points, 0, 1, FakeDnsIpsCmd, adjust1, adjust2, Plugin ^ BodyExpression.FlipH);

			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) IMPLICIT.SetReadRole(Pen, Worker2, points, Spreadsheets);

			Double hAdjust = 0;
			Double wAdjust1 = FakeDnsIpsCmd.Width - adjust1;

			// hAdjust is how far the inner rectangle may reach into the head at the shaft edge. It
			// follows the head's slope: adjust2 × head length / half height. A zero height leaves
			// it at 0.
			if (FakeDnsIpsCmd.Height > 0) hAdjust = adjust2 * wAdjust1 / (FakeDnsIpsCmd.Height/2.0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + MarginTop * (wAdjust1 - hAdjust), FakeDnsIpsCmd.Top + adjust2, adjust1 + hAdjust, FakeDnsIpsCmd.Height - adjust2*2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}

		/// <summary>
		/// Writes seven points of a horizontal arrow into SpaDuration, starting at IncrementValue
		/// and stepping by Surname (1 or −1), so two halves can be written toward each other.
		/// LookupIndex starts the shaft at the right edge and points the tip left by negating
		/// ClrType. BackingField is the shaft's inset from the top and bottom and ClrType the shaft
		/// length; the fourth point is the tip at mid-height.
		/// </summary>
		internal static void UseSetting(ref FlexCel.Core.TPointF[] SpaDuration, int IncrementValue, int Surname, FlexCel.Core.TUIRectangle AtLineStart, double ClrType, double BackingField, bool LookupIndex)
		{
			var x = LookupIndex ? AtLineStart.Right : AtLineStart.Left;
			var sdis = LookupIndex ? AtLineStart.Left : AtLineStart.Right;
			var fimd0 = AtLineStart.Top;
			var fimd1 = AtLineStart.Bottom;

			if (LookupIndex) ClrType = -ClrType;

			// When the start index equals the array length, as for a half written backwards from
			// the end, the first point is skipped. In every caller that point would equal entry 0,
			// so the outline still closes. In GetSignature, for example, the writes are 0..6, then
			// 12 (skipped) and 11..6, and both halves put the same point at index 6.
			if (IncrementValue < SpaDuration.Length)
				SpaDuration[IncrementValue] = new FlexCel.Core.TPointF(x, fimd0 + BackingField);

			SpaDuration[IncrementValue + Surname] = new FlexCel.Core.TPointF(x + ClrType, fimd0 + BackingField);
			SpaDuration[IncrementValue + 2 * Surname] = new FlexCel.Core.TPointF(x + ClrType, fimd0);
			SpaDuration[IncrementValue + 3 * Surname] = new FlexCel.Core.TPointF(sdis, fimd0 + AtLineStart.Height / 2.0);
			SpaDuration[IncrementValue + 4 * Surname] = new FlexCel.Core.TPointF(x + ClrType, fimd1);
			SpaDuration[IncrementValue + 5 * Surname] = new FlexCel.Core.TPointF(x + ClrType, fimd1 - BackingField);
			SpaDuration[IncrementValue + 6 * Surname] = new FlexCel.Core.TPointF(x, fimd1 - BackingField);
		}


		/// <summary>
		/// Vertical block arrow built by GatherComments. adjust1 (from adjust2Value, default 5400)
		/// is the shaft's inset from the sides, and adjust2 (from adjustValue) is where the head
		/// starts along the height. ServerCount selects the upward variant, measured from the
		/// bottom, and MarginLeft shifts the inner rectangle.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ClearServers(bool ServerCount)
		{
			Int64 def2 = ServerCount ? 5400 : 16200;
			Double adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, 5400) * FakeDnsIpsCmd.Width / 21600;
			Double adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def2) * FakeDnsIpsCmd.Height / 21600;

			Double MarginLeft = 0;

			if (ServerCount)
			{
				MarginLeft = 1;

				adjust2 = FakeDnsIpsCmd.Height - adjust2;
			}

			var points = new FlexCel.Core.TPointF[7];

			GatherComments(ref points, 0, 1, FakeDnsIpsCmd, adjust1, adjust2, ServerCount ^ BodyExpression.FlipV);

			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) IMPLICIT.SetReadRole(Pen, Worker2, points,Spreadsheets);

			Double wAdjust = 0;
			Double hAdjust2 = FakeDnsIpsCmd.Height - adjust2;

			if (FakeDnsIpsCmd.Width > 0) wAdjust = adjust1 * hAdjust2 / (FakeDnsIpsCmd.Width / 2.0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + adjust1, FakeDnsIpsCmd.Top + MarginLeft * (hAdjust2 - wAdjust), FakeDnsIpsCmd.Width - adjust1*2, adjust2 + wAdjust);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);
			return Ans;
		}


		/// <summary>
		/// Vertical counterpart of UseSetting: seven points from NewRangeStart, stepping by
		/// OriginalXri. The shaft is inset StrokeText from the left and right, the head begins
		/// HmacLength past the starting edge, and the tip sits at the centre of the far edge.
		/// LastError starts from the bottom and points the tip up by negating HmacLength. The same
		/// start-index check lets a backward half skip its first point.
		/// </summary>
		internal static void GatherComments(ref FlexCel.Core.TPointF[] SetType, int NewRangeStart, int OriginalXri, FlexCel.Core.TUIRectangle DispatchIntent, double StrokeText, double HmacLength, bool LastError)
		{
			var X0 = DispatchIntent.Left;
			var X1 = DispatchIntent.Right;
			var Y0 = LastError ? DispatchIntent.Bottom : DispatchIntent.Top;
			var Y1 = LastError ? DispatchIntent.Top : DispatchIntent.Bottom;

			if (LastError) HmacLength = -HmacLength;

			if (NewRangeStart < SetType.Length) SetType[NewRangeStart] = new FlexCel.Core.TPointF(X0 + StrokeText, Y0);
			SetType[NewRangeStart + OriginalXri] = new FlexCel.Core.TPointF(X0 + StrokeText, Y0 + HmacLength);
			SetType[NewRangeStart + 2 * OriginalXri] = new FlexCel.Core.TPointF(X0, Y0 + HmacLength);
			SetType[NewRangeStart + 3 * OriginalXri] = new FlexCel.Core.TPointF(X0 + DispatchIntent.Width / 2.0, Y1);
			SetType[NewRangeStart + 4 * OriginalXri] = new FlexCel.Core.TPointF(X1, Y0 + HmacLength);
			SetType[NewRangeStart + 5 * OriginalXri] = new FlexCel.Core.TPointF(X1 - StrokeText, Y0 + HmacLength);
			SetType[NewRangeStart + 6 * OriginalXri] = new FlexCel.Core.TPointF(X1 - StrokeText, Y0);
		}

		/// <summary>
		/// Double-headed horizontal arrow made of two UseSetting halves, each half the width.
		/// adjust1 first holds the head length (kept as w2) and then becomes each half's shaft
		/// length, Width/2 − head length. The second half is written backwards from index 12 with
		/// LookupIndex true, so both halves meet on the centre line.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetSignature()
		{
			Int64 def1 = 5400;
			Int64 def2 = 5400;
			Double adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;
			Double adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Height / 21600;

			Double w2 = adjust1;
			adjust1 = FakeDnsIpsCmd.Width/2 - adjust1;


			var points = new FlexCel.Core.TPointF[12];

			var fRight = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width/2, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width/2, FakeDnsIpsCmd.Height);
			UseSetting(ref points, 0, 1, fRight, adjust1, adjust2, false);

			var fLeft = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width/2, FakeDnsIpsCmd.Height);
			UseSetting(ref points, 12, -1, fLeft, adjust1, adjust2, true);

			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) IMPLICIT.SetReadRole(Pen, Worker2, points,Spreadsheets);

			Double hAdjust = 0;

			if (FakeDnsIpsCmd.Height > 0) hAdjust = adjust2 * w2 / (FakeDnsIpsCmd.Height/2.0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + (w2 - hAdjust), FakeDnsIpsCmd.Top + adjust2, adjust1 * 2 + hAdjust * 2, FakeDnsIpsCmd.Height - adjust2*2);
			return Ans;
		}

		/// <summary>
		/// Vertical version of GetSignature: two GatherComments halves, with the upper one written
		/// backwards from 12, meeting at mid-height.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetCompiler()
		{
			Int64 def1 = 5400;
			Int64 def2 = 5400;
			Double adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;
			Double adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Height / 21600;

			Double h2 = adjust2;
			adjust2 = FakeDnsIpsCmd.Height/2 - adjust2;

			var points = new FlexCel.Core.TPointF[12];

			var fDown = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 2, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height / 2);
			GatherComments(ref points, 0, 1, fDown, adjust1, adjust2, false);

			var fUp = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height / 2);
			GatherComments(ref points, 12, -1, fUp, adjust1, adjust2, true);

			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) IMPLICIT.SetReadRole(Pen, Worker2, points,Spreadsheets);

			Double wAdjust = 0;

			if (FakeDnsIpsCmd.Width > 0) wAdjust = adjust1 * h2 / (FakeDnsIpsCmd.Width/2.0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + adjust1, FakeDnsIpsCmd.Top + (h2 - wAdjust), FakeDnsIpsCmd.Width - adjust1*2, adjust2 * 2 + wAdjust * 2);
			return Ans;
		}

		/// <summary>
		/// Four-headed arrow made of four seven-point runs that share their end points: up (0..6),
		/// right (6..12), down written backwards (18..12), and left written backwards (24 skipped,
		/// then 23..18). adjust1 and adjust2 come from adjustValue scaled by width and height,
		/// adjust3 and adjust4 from adjust2Value, and adjust5 and adjust6 from adjust3Value. w2 and
		/// h2 are the central box left after taking adjust3 and adjust4 off each side.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ArrangeCore()
		{
			Int64 def1 = 6480;
			Int64 def2 = 8640;
			Int64 def3 = 4320;

			Double adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;
			Double adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Height / 21600;

			Double adjust3 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Width / 21600;
			Double adjust4 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Height / 21600;

			Double adjust5 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust3Value, def3) * FakeDnsIpsCmd.Height / 21600;
			Double adjust6 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust3Value, def3) * FakeDnsIpsCmd.Width / 21600;

			Double w2 = FakeDnsIpsCmd.Width - 2*adjust3;
			Double h2 = FakeDnsIpsCmd.Height - 2*adjust4;

			Double adjust5a = FakeDnsIpsCmd.Height/2 - adjust5;
			Double adjust6a = FakeDnsIpsCmd.Width/2 - adjust6;

			var points = new FlexCel.Core.TPointF[24];

			var fUp = FlexCel.Core.TUIRectangle.FromLTRB(FakeDnsIpsCmd.X + adjust1, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Right - adjust1, (FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Bottom - h2)/2);
			GatherComments(ref points, 0, 1, fUp, adjust3 - adjust1, adjust5a - h2/2, true);

			var fRight = FlexCel.Core.TUIRectangle.FromLTRB((FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Right + w2)/2, FakeDnsIpsCmd.Y + adjust2, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - adjust2);
			UseSetting(ref points, 6, 1, fRight, adjust6a - w2/2, adjust4 - adjust2, false);

			var fDown = fUp;
			// Moves the band down by (Height + h2)/2, onto the bottom.
			fDown.Y += (FakeDnsIpsCmd.Height + h2)/2;
			GatherComments(ref points, 18, -1, fDown, adjust3 - adjust1, adjust5a - h2/2, false);

			var fLeft = fRight;
			// Moves the band left by (Width + w2)/2, onto the left side.
			fLeft.X -= (FakeDnsIpsCmd.Width + w2)/2;
			UseSetting(ref points, 24, -1, fLeft, adjust6a - w2/2, adjust4 - adjust2, true);


			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) IMPLICIT.SetReadRole(Pen, Worker2, points,Spreadsheets);

			Double hAdjust = 0;

			if (FakeDnsIpsCmd.Height > 0) hAdjust = (adjust1 - adjust1) * adjust6 / (FakeDnsIpsCmd.Height/2.0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + (adjust6 - hAdjust), FakeDnsIpsCmd.Top + adjust4, adjust6a * 2 + hAdjust * 2, FakeDnsIpsCmd.Height - adjust4*2);
			return Ans;
		}

		/// <summary>
		/// Notched right arrow: UseSetting writes points 0..6, and points[7] adds a notch at
		/// mid-height, h in from the start side. h follows the head's slope: (Height − 2 × adjust2)
		/// × (Width − adjust1) / Height, and a zero height sets it to 0. The defaults are 16200 and
		/// 5400.
		/// </summary>
		internal FlexCel.Core.TUIRectangle Test1760()
		{
			var def1 = 16200;
			var def2 = 5400;
			var adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;
			var adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Height / 21600;

			var points = new FlexCel.Core.TPointF[8];

			UseSetting(ref points, 0, 1, FakeDnsIpsCmd, adjust1, adjust2, BodyExpression.FlipH);

			var wAdjust = FakeDnsIpsCmd.Width - adjust1;
			var x = BodyExpression.FlipH ? FakeDnsIpsCmd.Right : FakeDnsIpsCmd.Left;

			var h = (FakeDnsIpsCmd.Height - 2 * adjust2) * wAdjust;
			if (FakeDnsIpsCmd.Height > 0) h /= FakeDnsIpsCmd.Height;
			else h = 0;

			var DeleteWidth = BodyExpression.FlipH ? -h : h;

			points[7] = new FlexCel.Core.TPointF(x + DeleteWidth, (FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Bottom) / 2);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata()) IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);

			Double MarginTop = 0;

			if (FakeDnsIpsCmd.Height > 0) MarginTop = adjust2 * wAdjust / (FakeDnsIpsCmd.Height/2.0);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + h, FakeDnsIpsCmd.Top + adjust2, adjust1 + MarginTop - h, FakeDnsIpsCmd.Height - adjust2*2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);
			return Ans;
		}

		/// <summary>
		/// Right arrow with two bars in front of it. The arrow starts 5/32 of the width in. frec2
		/// (1/32 wide at the left edge) and frec3 (1/16 wide, starting at 1/16) have the shaft's
		/// height and are filled and outlined separately.
		/// </summary>
		internal FlexCel.Core.TUIRectangle IListSyncRoot()
		{
			var def1 = 16200;
			var def2 = 5400;
			var adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;
			var adjust2 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, def2) * FakeDnsIpsCmd.Height / 21600;

			var points = new FlexCel.Core.TPointF[7];

			Double wsmall = FakeDnsIpsCmd.Width * 5 / 32;

			var frec1 = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + wsmall, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width - wsmall, FakeDnsIpsCmd.Height);
			UseSetting(ref points, 0, 1, frec1, adjust1 - wsmall, adjust2, false);

			FlexCel.Core.TUIRectangle frec2 = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + adjust2, FakeDnsIpsCmd.Width / 32, FakeDnsIpsCmd.Height - 2 * adjust2);
			FlexCel.Core.TUIRectangle frec3 = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width / 16, FakeDnsIpsCmd.Top + adjust2, FakeDnsIpsCmd.Width / 16, FakeDnsIpsCmd.Height - 2 * adjust2);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);
			TryConnect(ref frec2, FakeDnsIpsCmd, BodyExpression);
			TryConnect(ref frec3, FakeDnsIpsCmd, BodyExpression);


			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);
				IMPLICIT.TraceTransfer(Brush, frec2);
				IMPLICIT.GetReason(Pen, frec2.Left, frec2.Top, frec2.Width, frec2.Height);
				IMPLICIT.TraceTransfer(Brush, frec3);
				IMPLICIT.GetReason(Pen, frec3.Left, frec3.Top, frec3.Width, frec3.Height);
			}
			Double yAdjust = 0;

			if (FakeDnsIpsCmd.Height > 0)
			{
				Double wAdjust = FakeDnsIpsCmd.Width - adjust1;
				yAdjust = adjust2 * wAdjust / (FakeDnsIpsCmd.Height/2.0);
			}


			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + wsmall, FakeDnsIpsCmd.Top + adjust2, adjust1 + yAdjust - wsmall, FakeDnsIpsCmd.Height - adjust2*2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);
			return Ans;
		}

		/// <summary>
		/// Five-point outline with its point at the right, at mid-height. adjust1 (default 16200,
		/// three quarters of the width) is where the slope starts, and the inner rectangle gives up
		/// half of the pointed part.
		/// </summary>
		internal FlexCel.Core.TUIRectangle RunAsPrompt()
		{
			var def1 = 16200;
			var adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;

			var points = new FlexCel.Core.TPointF[5];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + adjust1, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + adjust1, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);

			Double wAdjust = FakeDnsIpsCmd.Width - adjust1;

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width - wAdjust / 2, FakeDnsIpsCmd.Height);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);
			return Ans;
		}


		/// <summary>
		/// Same as RunAsPrompt plus a sixth point at mid-height, adjust1 in from the right edge,
		/// which cuts a notch into the left side.
		/// </summary>
		internal FlexCel.Core.TUIRectangle UpdateInfo()
		{
			var def1 = 16200;
			var adjust1 = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, def1) * FakeDnsIpsCmd.Width / 21600;

			var points = new FlexCel.Core.TPointF[6];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + adjust1, FakeDnsIpsCmd.Top);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + adjust1, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
			points[5] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - adjust1, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height / 2);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);

			Double wAdjust = FakeDnsIpsCmd.Width - adjust1;

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width - wAdjust / 2, FakeDnsIpsCmd.Height);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);
			return Ans;
		}


		/// <summary>
		/// Star with Suffix × 4 tips, made of Suffix × 8 points that alternate between the outer
		/// ellipse and an inner one with radii (0.5 − adjust/21600) of the bounds. Each step
		/// advances π/(2·Suffix), and each inner point sits half a step further on. Suffix 1 gives
		/// 8 points, with tips at 0°, 90°, 180° and 270° and inner points at 45°, 135° and so on.
		/// </summary>
		internal FlexCel.Core.TUIRectangle AsCharacter(int Suffix, int JobTitle)
		{
			Double Adjust = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, JobTitle) / 21600.0;

			Double hx = FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/2;
			Double hy = FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/2;
			Double w = FakeDnsIpsCmd.Width/2;
			Double h = FakeDnsIpsCmd.Height/2;

			Double adjust_x = (0.5 - Adjust) * FakeDnsIpsCmd.Width;
			Double adjust_y = (0.5 - Adjust) * FakeDnsIpsCmd.Height;

			var points = new FlexCel.Core.TPointF[Suffix*8];
			for (int i = 0; i < Suffix*4; i++)
			{
				Double degreesOfRadians = Math.PI/2/Suffix*i;

				points[i*2] = new FlexCel.Core.TPointF(hx + w *Math.Cos(degreesOfRadians), hy + h*Math.Sin(degreesOfRadians));


				degreesOfRadians = degreesOfRadians + Math.PI/4/Suffix;


				points[i*2+1] = new FlexCel.Core.TPointF(hx + adjust_x*Math.Cos(degreesOfRadians), hy + adjust_y*Math.Sin(degreesOfRadians));
			}

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points, Spreadsheets);
			}

			// The inset lw grows with the adjust value: adjust 0 gives 1/6, and 5400 (0.25) gives
			// 1/6 + 1/6 = 1/3.
			Double lw = 1.0/6 + 2*Adjust/3;

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width*lw, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height*lw, FakeDnsIpsCmd.Width*(1-2*lw), FakeDnsIpsCmd.Height*(1-2*lw));
			return Ans;
		}


		/// <summary>
		/// Fixed ten-point star in which entries alternate between tips and inner corners, all
		/// taken from constant fractions; no adjust value is read.
		/// </summary>
		internal FlexCel.Core.TUIRectangle ToDictionaries()
		{
			var points = new FlexCel.Core.TPointF[10];

			Double w = FakeDnsIpsCmd.Width;
			Double h = FakeDnsIpsCmd.Height;
			Double halfX = FakeDnsIpsCmd.Left + w/2;

			points[0] = new FlexCel.Core.TPointF(halfX, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right - w*5/13, FakeDnsIpsCmd.Top + h*3/8);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + h*3/8);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + w*9/13, FakeDnsIpsCmd.Top + h*5/8);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + w*25/31, FakeDnsIpsCmd.Bottom);
			points[5] = new FlexCel.Core.TPointF(halfX, FakeDnsIpsCmd.Top + h*14/17);

			points[6] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + w*6/31, FakeDnsIpsCmd.Bottom);
			points[7] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + w*4/13, FakeDnsIpsCmd.Top + h*5/8);
			points[8] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + h*3/8);
			points[9] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + w*5/13, FakeDnsIpsCmd.Top + h*3/8);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);

			double lx = 8.0/26;
			double ly = 3.0/8;

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width*lx, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height*ly, FakeDnsIpsCmd.Width*(1-2*lx), FakeDnsIpsCmd.Height*0.4);
			return Ans;
		}


		/// <summary>
		/// Twenty-four-point jagged outline on a 44 × 38 grid. The returned rectangle is read from
		/// selected points after ForwardChar1, and Min/Max keep it well formed if those points come
		/// out mirrored.
		/// </summary>
		internal FlexCel.Core.TUIRectangle RunSingle()
		{
			var points = new FlexCel.Core.TPointF[24];

			Double wUnit = FakeDnsIpsCmd.Width/44;
			Double hUnit = FakeDnsIpsCmd.Height/38;

			Double x0 = FakeDnsIpsCmd.Left;
			Double y0 = FakeDnsIpsCmd.Top;

			points[0] = new FlexCel.Core.TPointF(x0 + 0.9*wUnit, y0 + 4*hUnit);
			points[1] = new FlexCel.Core.TPointF(x0 + 15*wUnit, y0 + 11*hUnit);
			points[2] = new FlexCel.Core.TPointF(x0 + 17*wUnit, y0 + 4*hUnit);
			points[3] = new FlexCel.Core.TPointF(x0 + 22*wUnit, y0 + 10*hUnit);
			points[4] = new FlexCel.Core.TPointF(x0 + 29.5*wUnit, y0 + 0*hUnit);
			points[5] = new FlexCel.Core.TPointF(x0 + 28.9*wUnit, y0 + 9.4*hUnit);
			points[6] = new FlexCel.Core.TPointF(x0 + 37.5*wUnit, y0 + 7.8*hUnit);
			points[7] = new FlexCel.Core.TPointF(x0 + 34*wUnit, y0 + 12.9*hUnit);
			points[8] = new FlexCel.Core.TPointF(x0 + 43*wUnit, y0 + 14.2*hUnit);
			points[9] = new FlexCel.Core.TPointF(x0 + 36*wUnit, y0 + 18.5*hUnit);
			points[10] = new FlexCel.Core.TPointF(x0 + 44*wUnit, y0 + 23.2*hUnit);
			points[11] = new FlexCel.Core.TPointF(x0 + 34.4*wUnit, y0 + 22.6*hUnit);
			points[12] = new FlexCel.Core.TPointF(x0 + 37*wUnit, y0 + 31.8*hUnit);
			points[13] = new FlexCel.Core.TPointF(x0 + 28.5*wUnit, y0 + 25.4*hUnit);
			points[14] = new FlexCel.Core.TPointF(x0 + 27*wUnit, y0 + 34.5*hUnit);
			points[15] = new FlexCel.Core.TPointF(x0 + 21.4*wUnit, y0 + 26.2*hUnit);
			points[16] = new FlexCel.Core.TPointF(x0 + 17.2*wUnit, y0 + 38*hUnit);
			points[17] = new FlexCel.Core.TPointF(x0 + 15.8*wUnit, y0 + 27.5*hUnit);
			points[18] = new FlexCel.Core.TPointF(x0 + 9.6*wUnit, y0 + 31*hUnit);
			points[19] = new FlexCel.Core.TPointF(x0 + 11.5*wUnit, y0 + 24.5*hUnit);
			points[20] = new FlexCel.Core.TPointF(x0 + 0.2*wUnit, y0 + 25.5*hUnit);
			points[21] = new FlexCel.Core.TPointF(x0 + 7.5*wUnit, y0 + 20.5*hUnit);
			points[22] = new FlexCel.Core.TPointF(x0 + 0*wUnit, y0 + 15*hUnit);
			points[23] = new FlexCel.Core.TPointF(x0 + 9.4*wUnit, y0 + 13.4*hUnit);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);


			return FlexCel.Core.TUIRectangle.FromLTRB(Math.Min(points[23].X, points[7].X), Math.Min(points[1].Y, points[19].Y),
				Math.Max(points[23].X, points[7].X), Math.Max(points[1].Y, points[19].Y));
		}


		/// <summary>
		/// Same approach as RunSingle with a 28-point outline; the returned rectangle comes from
		/// entries 3, 17, 5 and 19.
		/// </summary>
		internal FlexCel.Core.TUIRectangle AddOAuthData()
		{
			var points = new FlexCel.Core.TPointF[28];

			Double wUnit = FakeDnsIpsCmd.Width/44;
			Double hUnit = FakeDnsIpsCmd.Height/38;

			Double x0 = FakeDnsIpsCmd.Left;
			Double y0 = FakeDnsIpsCmd.Top;

			points[0] = new FlexCel.Core.TPointF(x0 + 0.0*wUnit, y0 + 22.5*hUnit);
			points[1] = new FlexCel.Core.TPointF(x0 + 8.0*wUnit, y0 + 20.2*hUnit);
			points[2] = new FlexCel.Core.TPointF(x0 + 2.4*wUnit, y0 + 14.4*hUnit);
			points[3] = new FlexCel.Core.TPointF(x0 + 11.0*wUnit, y0 + 13.8*hUnit);
			points[4] = new FlexCel.Core.TPointF(x0 + 9.1*wUnit, y0 + 6.2*hUnit);
			points[5] = new FlexCel.Core.TPointF(x0 + 17.3*wUnit, y0 + 11.2*hUnit);
			points[6] = new FlexCel.Core.TPointF(x0 + 19.8*wUnit, y0 + 3.2*hUnit);
			points[7] = new FlexCel.Core.TPointF(x0 + 23.4*wUnit, y0 + 7.5*hUnit);
			points[8] = new FlexCel.Core.TPointF(x0 + 30.0*wUnit, y0 + 0.0*hUnit);
			points[9] = new FlexCel.Core.TPointF(x0 + 29.7*wUnit, y0 + 10.0*hUnit);
			points[10] = new FlexCel.Core.TPointF(x0 + 36.6*wUnit, y0 + 5.5*hUnit);
			points[11] = new FlexCel.Core.TPointF(x0 + 33.5*wUnit, y0 + 11.4*hUnit);
			points[12] = new FlexCel.Core.TPointF(x0 + 44.0*wUnit, y0 + 11.6*hUnit);
			points[13] = new FlexCel.Core.TPointF(x0 + 34.5*wUnit, y0 + 16.4*hUnit);
			points[14] = new FlexCel.Core.TPointF(x0 + 37.2*wUnit, y0 + 19.8*hUnit);
			points[15] = new FlexCel.Core.TPointF(x0 + 33.5*wUnit, y0 + 21.5*hUnit);
			points[16] = new FlexCel.Core.TPointF(x0 + 38.5*wUnit, y0 + 27.5*hUnit);
			points[17] = new FlexCel.Core.TPointF(x0 + 29.9*wUnit, y0 + 25.0*hUnit);
			points[18] = new FlexCel.Core.TPointF(x0 + 30.5*wUnit, y0 + 30.5*hUnit);
			points[19] = new FlexCel.Core.TPointF(x0 + 24.9*wUnit, y0 + 28.0*hUnit);
			points[20] = new FlexCel.Core.TPointF(x0 + 23.6*wUnit, y0 + 33.0*hUnit);
			points[21] = new FlexCel.Core.TPointF(x0 + 20.0*wUnit, y0 + 30.5*hUnit);
			points[22] = new FlexCel.Core.TPointF(x0 + 17.6*wUnit, y0 + 34.6*hUnit);
			points[23] = new FlexCel.Core.TPointF(x0 + 15.2*wUnit, y0 + 31.8*hUnit);
			points[24] = new FlexCel.Core.TPointF(x0 + 10.0*wUnit, y0 + 38.0*hUnit);
			points[25] = new FlexCel.Core.TPointF(x0 + 9.8*wUnit, y0 + 32.0*hUnit);
			points[26] = new FlexCel.Core.TPointF(x0 + 1.5*wUnit, y0 + 31.2*hUnit);
			points[27] = new FlexCel.Core.TPointF(x0 + 6.6*wUnit, y0 + 27.0*hUnit);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);


			return FlexCel.Core.TUIRectangle.FromLTRB(Math.Min(points[3].X, points[17].X), Math.Min(points[5].Y, points[19].Y),
				Math.Max(points[3].X, points[17].X), Math.Max(points[5].Y, points[19].Y));
		}


		
		/// <summary>
		/// Outline with rounded ends: hx is an eighth of the width and hy half the height. The
		/// vertical straight runs, Height − 2 × hy, are therefore zero, and each end is one full
		/// curve.
		/// </summary>
		internal FlexCel.Core.TUIRectangle TestTwoEs()
		{
			Double hx = FakeDnsIpsCmd.Width/8;
			Double hy = FakeDnsIpsCmd.Height/2;

			var points = new FlexCel.Core.TPointF[25];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X + hx, FakeDnsIpsCmd.Y);
			FlexCel.Core.MvxWpfView.TestFirst(points, 1, hx, hy, 1, FakeDnsIpsCmd.Width - 2 * hx, 0);
			FlexCel.Core.MvxWpfView.TestFirst(points, 7, hx, hy, 2, 0, FakeDnsIpsCmd.Height - 2 * hy);
			FlexCel.Core.MvxWpfView.TestFirst(points, 13, hx, hy, 3, -(FakeDnsIpsCmd.Width - 2 * hx), 0);
			FlexCel.Core.MvxWpfView.TestFirst(points, 19, hx, hy, 0, 0, -(FakeDnsIpsCmd.Height - 2 * hy));

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Brush, points, true, Spreadsheets);


			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + hx/3, FakeDnsIpsCmd.Y + hy/3, FakeDnsIpsCmd.Width - 2*hx/3, FakeDnsIpsCmd.Height - 2*hy/3);
		}


		/// <summary>
		/// Four-point outline whose top edge rises from a fifth of the height at the left to the
		/// top at the right; the inner rectangle is the part below that fifth.
		/// </summary>
		internal FlexCel.Core.TUIRectangle StaticMethod()
		{
			var points = new FlexCel.Core.TPointF[4];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 5);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Y);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 5, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height * 4 / 5);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Rectangle with its top-left corner cut from (Left, 1/5 of the height) to (1/5 of the
		/// width, Top).
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetCount()
		{
			var points = new FlexCel.Core.TPointF[5];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 5);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/5, FakeDnsIpsCmd.Y);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);

			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height / 5, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height * 4 / 5);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// ParseFloat outline with an X inside it. dx and dy put the line ends at the 45° points of
		/// an ellipse with these half sizes; a half width of 50 gives dx = 50 − 35.36 ≈ 14.64.
		/// </summary>
		internal FlexCel.Core.TUIRectangle Notify()
		{
			Double halfWidth = FakeDnsIpsCmd.Width/2;
			Double halfHeight = FakeDnsIpsCmd.Height/2;
			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, halfWidth, halfHeight);

			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) 
			{
				IMPLICIT.ReadAsync(Pen, Worker2, points, true, Spreadsheets);
				// The cross needs a pen and is drawn only when GuessHintType returns true for
				// whether a brush exists.
				if (GuessHintType(Worker2 != null) && Pen != null)
				{
					var dx = halfWidth*Math.Cos(Math.PI/4);
					dx = halfWidth - dx;

					var dy = halfHeight*Math.Sin(Math.PI/4);
					dy = halfHeight - dy;

					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Left + dx, FakeDnsIpsCmd.Top + dy, FakeDnsIpsCmd.Right - dx, FakeDnsIpsCmd.Bottom - dy);
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Right - dx, FakeDnsIpsCmd.Top + dy, FakeDnsIpsCmd.Left + dx, FakeDnsIpsCmd.Bottom - dy);
				}
			}
			
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + halfWidth/3, FakeDnsIpsCmd.Y + halfHeight/3, FakeDnsIpsCmd.Width - 2*halfWidth/3, FakeDnsIpsCmd.Height - 2*halfHeight/3);
		}


		/// <summary>
		/// Same outline as Notify, with a plus through the centre running the full width and
		/// height.
		/// </summary>
		internal FlexCel.Core.TUIRectangle AddMessageImpl()
		{
			Double halfWidth = FakeDnsIpsCmd.Width/2;
			Double halfHeight = FakeDnsIpsCmd.Height/2;
			var points = FlexCel.Core.MvxWpfView.ParseFloat( FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, halfWidth, halfHeight);

			using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata()) 
			{
				IMPLICIT.ReadAsync(Pen, Worker2, points, true, Spreadsheets);

				if (GuessHintType(Worker2 != null) && Pen != null)
				{
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Left + halfWidth, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Left + halfWidth, FakeDnsIpsCmd.Bottom);
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + halfHeight, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + halfHeight);
				}
			}
			
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + halfWidth/3, FakeDnsIpsCmd.Y + halfHeight/3, FakeDnsIpsCmd.Width - 2*halfWidth/3, FakeDnsIpsCmd.Height - 2*halfHeight/3);
		}


		/// <summary>
		/// Four points in the order top-left, bottom-right, bottom-left, top-right, so the edges
		/// cross at the centre and form two triangles meeting there.
		/// </summary>
		internal FlexCel.Core.TUIRectangle SetAutoIndexId()
		{
			var points = new FlexCel.Core.TPointF[4];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);


			var Ans =  new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/4,FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/4,FakeDnsIpsCmd.Width/2,FakeDnsIpsCmd.Height/2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Diamond with a horizontal line across the middle; the line needs a pen and GuessHintType
		/// returning true for the brush.
		/// </summary>
		internal FlexCel.Core.TUIRectangle FillProperties()
		{
			var points = new FlexCel.Core.TPointF[4];
			Double halfWidth = FakeDnsIpsCmd.Width/2;
			Double halfHeight = FakeDnsIpsCmd.Height/2;
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + halfWidth, FakeDnsIpsCmd.Top);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + halfHeight);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + halfWidth, FakeDnsIpsCmd.Bottom);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + halfHeight);
			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);

				if (GuessHintType(Brush != null) && Pen != null)
				{
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + halfHeight, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + halfHeight);
				}

			}
			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/4,FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/4,FakeDnsIpsCmd.Width/2,FakeDnsIpsCmd.Height/2);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Upside-down triangle from OfEventType with Flags32 true and the apex at half the width.
		/// The inner rectangle stays in the upper third and is 33/73 of the width.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetTestPlans()
		{
			var cadj = FakeDnsIpsCmd.Width*0.5;
			OfEventType(cadj, true);

			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/3.65, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width*0.452054794520548, FakeDnsIpsCmd.Height*1.0/3); 
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Rounded outline with end curves of a sixth of the width. The horizontal runs are Width −
		/// hx long instead of Width − 2·hx, and the inner rectangle loses 4·hx/3 of the width.
		/// </summary>
		internal FlexCel.Core.TUIRectangle RebuildCache()
		{
			Double hx = FakeDnsIpsCmd.Width/6;
			Double hy = FakeDnsIpsCmd.Height/2;

			var points = new FlexCel.Core.TPointF[25];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X + hx, FakeDnsIpsCmd.Y);
			FlexCel.Core.MvxWpfView.TestFirst(points, 1, hx, hy, 1, FakeDnsIpsCmd.Width - hx, 0);
			FlexCel.Core.MvxWpfView.TestFirst(points, 7, hx, hy, 2, 0, FakeDnsIpsCmd.Height - 2 * hy);
			FlexCel.Core.MvxWpfView.TestFirst(points, 13, hx, hy, 3, -(FakeDnsIpsCmd.Width - hx), 0);
			FlexCel.Core.MvxWpfView.TestFirst(points, 19, hx, hy, 0, 0, -(FakeDnsIpsCmd.Height - 2 * hy));

			// Points 4..12 are mirrored across point 3 so the right end curves inward.
			var mx = points[3].X;
			for (int i = 4; i < 13; i++)
				points[i].X = 2 * mx - points[i].X;

            using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Worker2, points, true, Spreadsheets);
			
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + hx/3, FakeDnsIpsCmd.Y + hy/3, FakeDnsIpsCmd.Width - 4*hx/3, FakeDnsIpsCmd.Height - 2*hy/3);
		}


		/// <summary>
		/// Outline with a curved right side. Two TestFirst calls cover the top run and the right
		/// side, and the remaining slots repeat corner points so the bottom and left edges come out
		/// straight. The inner rectangle loses a third of hx on the right.
		/// </summary>
		internal FlexCel.Core.TUIRectangle EmbedImages()
		{
			Double hx = FakeDnsIpsCmd.Width/2;
			Double hy = FakeDnsIpsCmd.Height/2;

			var points = new FlexCel.Core.TPointF[19];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y);
			FlexCel.Core.MvxWpfView.TestFirst(points, 1, hx, hy, 1, FakeDnsIpsCmd.Width - hx, 0);
			FlexCel.Core.MvxWpfView.TestFirst(points, 7, hx, hy, 2, 0, FakeDnsIpsCmd.Height - 2 * hy);

			points[13] = points[12];
			points[14] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom);
			points[15] = points[14];
			points[16] = points[15];

			points[17] = points[0];
			points[18] = points[0];

            using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Worker2, points, true, Spreadsheets);

			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y + hy/3, FakeDnsIpsCmd.Width - hx/3, FakeDnsIpsCmd.Height - 2*hy/3);
		}


		/// <summary>
		/// Like EmbedImages, but the left side runs through a point at mid-height, x in from the
		/// corners, so it is made of two straight segments.
		/// </summary>
		internal FlexCel.Core.TUIRectangle TestMax()
		{

			Double hx = FakeDnsIpsCmd.Width/6;
			Double hy = FakeDnsIpsCmd.Height/2;
			Double x = FakeDnsIpsCmd.Width/6;


			var points = new FlexCel.Core.TPointF[22];

			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X + x, FakeDnsIpsCmd.Y);
			FlexCel.Core.MvxWpfView.TestFirst(points, 1, hx, hy, 1, FakeDnsIpsCmd.Width - hx - x, 0);
			FlexCel.Core.MvxWpfView.TestFirst(points, 7, hx, hy, 2, 0, FakeDnsIpsCmd.Height - 2 * hy);

			points[13] = points[12];
			points[14] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + x, FakeDnsIpsCmd.Bottom);
			points[15] = points[14];
			points[16] = points[15];

			points[17] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/2);
			points[18] = points[17];
			points[19] = points[17];

			points[20] = points[0];
			points[21] = points[0];


            using (var Worker2 = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.ReadAsync(Pen, Worker2, points, true, Spreadsheets);

			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + x, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width - hx - x, FakeDnsIpsCmd.Height);
		}


		/// <summary>
		/// Rectangle whose sides stop a fifth of the height above the bottom and meet at the bottom
		/// centre; the inner rectangle keeps the upper four fifths.
		/// </summary>
		internal FlexCel.Core.TUIRectangle TestReplaceAll()
		{
			var points = new FlexCel.Core.TPointF[5];
			points[0] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y);
			points[1] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Y);
			points[2] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom - FakeDnsIpsCmd.Height/5);
			points[3] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/2, FakeDnsIpsCmd.Bottom);
			points[4] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom - FakeDnsIpsCmd.Height/5);
			ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
				IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);


			var Ans =  new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X,FakeDnsIpsCmd.Y,FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height*4/5);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Rectangle with two inner vertical lines placed 5/41 of the width from each side; the
		/// inner rectangle lies between them and is 31/41 ≈ 0.7561 of the width. The outline and
		/// lines need a pen, clipping style None, and GuessHintType returning true for whether a
		/// fill was passed.
		/// </summary>
		internal FlexCel.Core.TUIRectangle FindIdProperty()
		{
			Boolean hasAlt = false;

			using (var Worker2 = UnscheduleJob())
			{
				if (Worker2 != null)
				{
					IMPLICIT.AsWrite(Worker2, FakeDnsIpsCmd, Spreadsheets);
					hasAlt = true;
				}
			}

			using (var Pen = TestDbMetadata())
			{
				if (Pen != null && Spreadsheets == FlexCel.Core.TClippingStyle.None && GuessHintType(hasAlt))
				{
					IMPLICIT.GetReason(Pen, FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width*5/41, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width*5/41, FakeDnsIpsCmd.Bottom);
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Right - FakeDnsIpsCmd.Width*5/41, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Right - FakeDnsIpsCmd.Width*5/41, FakeDnsIpsCmd.Bottom);
				}
			}
			

			FlexCel.Core.TUIRectangle Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width*5/41, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width*0.7560975609756098, FakeDnsIpsCmd.Height);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}


		/// <summary>
		/// Same pattern as FindIdProperty with one vertical line at a fifth of the width and one
		/// horizontal line at a fifth of the height; the inner rectangle is the lower right four
		/// fifths.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetJobListener()
		{
			Boolean hasAlt = false;

			using (var Worker2 = UnscheduleJob())
			{
				if (Worker2 != null)
				{
					IMPLICIT.AsWrite(Worker2, FakeDnsIpsCmd, Spreadsheets);
					hasAlt = true;
				}
			}

			using (var Pen = TestDbMetadata())
			{
				if (Pen != null && Spreadsheets == FlexCel.Core.TClippingStyle.None && GuessHintType(hasAlt))
				{
					IMPLICIT.GetReason(Pen, FakeDnsIpsCmd.X, FakeDnsIpsCmd.Y, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width/5, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width/5, FakeDnsIpsCmd.Bottom);
					IMPLICIT.IsClsCompliant(Pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/5, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/5);
				}
			}
			
			var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.X + FakeDnsIpsCmd.Width/5, FakeDnsIpsCmd.Y + FakeDnsIpsCmd.Height/5, FakeDnsIpsCmd.Width*4/5, FakeDnsIpsCmd.Height*4/5);
			TryConnect(ref Ans, FakeDnsIpsCmd, BodyExpression);

			return Ans;
		}

		#region Approximate
		/// <summary>
		/// Splits the path into groups using the pSegmentInfo bytes. It returns null when that
		/// option is missing, and GetLine then stops. Parsing starts at byte 6 and reads two-byte
		/// entries; each ParameterDesc call consumes entries up to an end entry, and i += 2 steps
		/// past that entry. Only results whose HasFlag is true are kept.
		/// </summary>
		private static FileSystemFile[] IsLocalUrl(FlexCel.Core.TPointF[] PeopleCustom, FlexCel.Core.TShapeProperties Surname)
		{
			var points = Surname.ShapeOptions.AsByteArray(FlexCel.Core.TShapeOption.pSegmentInfo);
			if (points == null) return null;

			int i = 6;
			int pt = 0;

			var Ans = new List<FileSystemFile>();

			while (i < points.Length)
			{
				var Result = ParameterDesc(PeopleCustom, points, ref i, ref pt);
				if (Result.HasFlag()) Ans.Add(Result);
				i += 2;
			}

			return Ans.ToArray();
		}

		/// <summary>
		/// Reads two-byte entries from SpaRoom13. The top three bits of the high byte give the
		/// kind, and the other five bits with the low byte give a 13-bit count; bytes 0x05, 0x41
		/// give kind 2 and count (1 &lt;&lt; 8) | 5 = 261. Octicon.Selected entries go to
		/// IsProcedure and the rest to OnNavigatedTo. A rejected entry turns the whole group into
		/// FileSystemFile(false, false), and an end entry leaves the index on itself.
		/// </summary>
		private static FileSystemFile ParameterDesc(FlexCel.Core.TPointF[] HasBeenSeeked, byte[] IntegralSets, ref int SpaRoom13, ref int InheritsType)
		{
			var Ans = new FileSystemFile(true, true);

			var figures = new List<FlexCel.Core.TPointF>();
			var CurrentType = new List<FlexCel.Core.TPointF[]>();
			var BoolProperties = new List<bool>();

			bool fEnd = false;
			// pend keeps the vertex index at the start of this group and reaches IsProcedure as
			// ReadingMode.
			int pend = InheritsType;

			while (SpaRoom13 < IntegralSets.Length && !fEnd)
			{
				byte lowA = IntegralSets[SpaRoom13];
				byte hiA = IntegralSets[SpaRoom13 + 1];

				var ctype = (Octicon)(hiA >> 5);
				var Amount = (hiA & 0x1F) << 8 | lowA;

				if (ctype == Octicon.Selected) IsProcedure(HasBeenSeeked, figures, lowA, hiA, ref InheritsType, pend, ref Ans);
				else if (!OnNavigatedTo(HasBeenSeeked, ref InheritsType, CurrentType, BoolProperties, ref figures, ctype, Amount, ref Ans, out fEnd)) return new FileSystemFile(false, false);

				if (!fEnd) SpaRoom13 += 2;
			}

			// Points left over after the last closing entry become one more figure, marked open
			// (false).
			if (figures.Count > 0)
			{
				CurrentType.Add(figures.ToArray());
				BoolProperties.Add(false);
			}

			Ans.BreakTargets = CurrentType.ToArray();
			Ans.FunctionTypes = BoolProperties.ToArray();

			return Ans;
		}

		/// <summary>
		/// Applies one path entry FieldsToSend times, reading vertices from EmailList at IsCaptured
		/// and appending them to the current figure, AppGuid. Drawing steps add three points per
		/// segment. Closing steps move AppGuid into PersonType, with true or false in GroupByAlias.
		/// It returns false on a bad index or unknown kind, and the caller then discards the group.
		/// </summary>
		private static bool OnNavigatedTo(FlexCel.Core.TPointF[] EmailList, ref int IsCaptured, List<FlexCel.Core.TPointF[]> PersonType, List<bool> GroupByAlias, ref List<FlexCel.Core.TPointF> AppGuid, Octicon DateRangeType, int FieldsToSend, ref FileSystemFile CurrentOS, out bool Dialect)
		{
			Dialect = false;

			// A count of zero still applies the entry once.
			if (FieldsToSend == 0) FieldsToSend = 1;

			for (int i = 0; i < FieldsToSend; i++)
				switch (DateRangeType)
				{
					case Octicon.Selected:
						break;

					case Octicon.PeekToken:
						// A straight segment needs a previous point, so it fails on index 0 or an
						// empty figure. It is stored as the last point plus the target twice,
						// which keeps every segment at three points like the curve case.
						if (IsCaptured < 1 || IsCaptured >= EmailList.Length) return false;
						if (AppGuid.Count < 1) return false;
						AppGuid.Add(AppGuid[AppGuid.Count - 1]);
						AppGuid.Add(EmailList[IsCaptured]);
						AppGuid.Add(EmailList[IsCaptured]);
						IsCaptured++;
						break;

					case Octicon.OptionsRequest:
						if (IsCaptured < 1 || IsCaptured + 2 >= EmailList.Length) return false;
						AppGuid.Add(EmailList[IsCaptured]); //from
						AppGuid.Add(EmailList[IsCaptured + 1]); //control
						AppGuid.Add(EmailList[IsCaptured + 2]); //to
						IsCaptured += 3;
						break;

					case Octicon.ThreadBound:
						if (IsCaptured >= EmailList.Length) return false;
						AppGuid.Add(EmailList[IsCaptured]); //to
						IsCaptured++;
						break;

					case Octicon.OpenIdCategory:
						// A closing entry on an empty figure changes nothing.
						if (AppGuid.Count > 0)
						{
							PersonType.Add(AppGuid.ToArray());
							AppGuid = new List<FlexCel.Core.TPointF>();
							GroupByAlias.Add(true);
						}
						break;

					case Octicon.IdStrategy:
						// Marks the end of the group; ParameterDesc stops reading and leaves its
						// index on this entry.
						Dialect = true;
						if (AppGuid.Count > 0)
						{
							PersonType.Add(AppGuid.ToArray());
							GroupByAlias.Add(false);
							AppGuid = new List<FlexCel.Core.TPointF>();
						}
						break;

					default:
						return false;
				}
			return true;
		}

		/// <summary>
		/// Handles an escape entry: the low five bits of the high byte pick the command, and the
		/// low byte is its count. Most commands only move NoEncryption forward by the count. Arc
		/// commands turn each group of four vertices into arc points through HeaderExpose, and two
		/// commands clear the stroke or fill flag of Synthesized. It returns false when an arc
		/// would read past the vertex array.
		/// </summary>
		private static bool IsProcedure(FlexCel.Core.TPointF[] ColorInHigh, List<FlexCel.Core.TPointF> ContentType, byte LoginPrompt, byte HasOutput, ref int NoEncryption, int ReadingMode, ref FileSystemFile Synthesized)
		{
			TabStrip cmd = (TabStrip)(HasOutput & 0x1F);

			int num = LoginPrompt;
			switch (cmd)
			{
				case TabStrip.Executor: //moveto
					NoEncryption += num;
					break;

				case TabStrip.PtMaxTrackSize: //line
					NoEncryption += num;
					break;

				case TabStrip.SaveProperty: //bezier
					NoEncryption += num;
					break;

				case TabStrip.Dropdown: //curve
					// Handles num/4 arcs of four vertices each, so a count of 8 consumes vertices
					// NoEncryption to NoEncryption + 7. Any remainder of the count is not used.
					for (int i = 0; i < num/4; i++)
					{
						if (NoEncryption < 0 || NoEncryption + 3 >= ColorInHigh.Length) return false;
						HeaderExpose(ColorInHigh, ContentType, NoEncryption, false);
						NoEncryption += 4;
					}
					break;

				case TabStrip.UserState: //elipticalArc
					for (int i = 0; i < num/4; i++)
					{
						if (NoEncryption < 0 || NoEncryption + 3 >= ColorInHigh.Length) return false;
						HeaderExpose(ColorInHigh, ContentType, NoEncryption, false);
						NoEncryption += 4;
					}
					break;

				case TabStrip.ReleaseExecute: //arcto
					for (int i = 0; i < num/4; i++)
					{
						if (NoEncryption < 0 || NoEncryption + 3 >= ColorInHigh.Length) return false;
						// These two commands pass true, so HeaderExpose uses R1 as the from angle
						// and R2 as the to angle and does not reverse the points.
						HeaderExpose(ColorInHigh, ContentType, NoEncryption, true);
						NoEncryption += 4;
					}
					break;

				case TabStrip.JobFactory: //extendedpath
					for (int i = 0; i < num/4; i++)
					{
						if (NoEncryption < 0 || NoEncryption + 3 >= ColorInHigh.Length) return false;
						HeaderExpose(ColorInHigh, ContentType, NoEncryption, true);
						NoEncryption += 4;
					}
					break;

				case TabStrip.ImATeapot:
					NoEncryption += num;
					break;

				case TabStrip.NamespaceID: //newsubpath
					NoEncryption += num;
					break;

				case TabStrip.InternalId: //fill control points
					// Copies control points from the current position of the vertex list.
					for (int i = 0; i < num && NoEncryption + i < ColorInHigh.Length; i++)
					{
						ContentType.Add(ColorInHigh[NoEncryption + i]);
					}
					NoEncryption += num;
					break;

				case TabStrip.MaxResults: //no fill
					Synthesized.PtSubject = false;
					break;

				case TabStrip.OpacitySpinner: //no strikeout
					Synthesized.Option = false;
					break;

				default:
					NoEncryption += num;
					break;
			}

			return true;
		}


		/// <summary>
		/// Turns four vertices into arc points appended to MaxEvents. Vertices 0 and 1 are opposite
		/// corners of a box whose centre and half sizes go to NanoContainer.AddParent, and vertices
		/// 2 and 3 give the start and end angles from that centre. For example, (0,0), (10,20),
		/// (10,10), (5,20) give centre (5,10), half sizes 5 and 10, R1 = 0 and R2 = π/2. A
		/// non-empty figure gets its last point twice more before the arc.
		/// </summary>
		private static void HeaderExpose(FlexCel.Core.TPointF[] TitlebarHeight, List<FlexCel.Core.TPointF> MaxEvents, int InstructFile, bool ItemConverter)
		{
			var CentralX = (TitlebarHeight[InstructFile].X + TitlebarHeight[InstructFile + 1].X) / 2;
			var CentralY = (TitlebarHeight[InstructFile].Y + TitlebarHeight[InstructFile + 1].Y) / 2;

			var jobsD0 = Math.Abs(TitlebarHeight[InstructFile].X - CentralX);
			var jobsD1 = Math.Abs(TitlebarHeight[InstructFile].Y - CentralY);

			var R1 = Math.Atan2(TitlebarHeight[InstructFile + 2].Y - CentralY, TitlebarHeight[InstructFile + 2].X - CentralX);
			var R2 = Math.Atan2(TitlebarHeight[InstructFile + 3].Y - CentralY, TitlebarHeight[InstructFile + 3].X - CentralX);

			var DeleteAllTasks0 = ItemConverter ? R1 : R2; //from
			var DeleteAllTasks1 = ItemConverter ? R2 : R1; //to

			var points = NanoContainer.AddParent(CentralX, CentralY, jobsD0, jobsD1, 0, DeleteAllTasks0, DeleteAllTasks1);

			if (!ItemConverter) Array.Reverse(points);

			if (MaxEvents.Count > 0)
			{
				MaxEvents.Add(MaxEvents[MaxEvents.Count - 1]);
				MaxEvents.Add(MaxEvents[MaxEvents.Count - 1]);
			}
			else
			{
				MaxEvents.AddRange(points);
				return;
			}

			MaxEvents.AddRange(points);
		}
		#endregion

		/// <summary>
		/// Draws a custom geometry. Coordinates in the geoLeft..geoRight and geoTop..geoBottom
		/// range (default 0..21600) are scaled into the bounds. pVertices holds a vertex count at
		/// byte 0, the entry size at byte 4 and the entries from byte 6, and each coordinate may be
		/// a guide reference that SetStaticType resolves through pGuides. shapePath then chooses
		/// how the points are handed on. The bounds are returned on every path.
		/// </summary>
		internal FlexCel.Core.TUIRectangle GetLine()
        {
            Double GeoLeft = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.geoLeft, 0);
            Double GeoRight = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.geoRight, 21600);
            Double GeoTop = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.geoTop, 0);
            Double GeoBottom = BodyExpression.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.geoBottom, 21600);

            Double fwid = GeoRight - GeoLeft;
            Double fhei = GeoBottom - GeoTop;

            var pVertices = BodyExpression.ShapeOptions.AsByteArray(FlexCel.Core.TShapeOption.pVertices);

            // The shape is left undrawn when there are no vertices, the geometry has zero width or
            // height, or the header holds no entries (6 bytes or fewer).
            if (pVertices == null || fwid == 0 || fhei == 0 || pVertices.Length <= 6) return FakeDnsIpsCmd;

			Int32 Scalable = System.BitConverter.ToUInt16(pVertices, 4);

			var pGuides = BodyExpression.ShapeOptions.AsByteArray(FlexCel.Core.TShapeOption.pGuides);

			int VertexCount = System.BitConverter.ToInt16(pVertices, 0);
			// A negative count returns early. A count larger than the data is tolerated, because
			// Activate returns (0, 0) for entries past the end.
			if (VertexCount < 0) return FakeDnsIpsCmd;

			var points = new FlexCel.Core.TPointF[VertexCount];

			for (int i = 0; i < points.Length; i++)
			{
				FlexCel.Core.TPoint pt = Activate(pVertices, i, Scalable);

				// Example: geometry 0..21600 with bounds Left 10 and Width 200 maps a vertex x of
				// 10800 to 10 + 200 × 10800 / 21600 = 110.
				points[i] = new FlexCel.Core.TPointF(FakeDnsIpsCmd.Left + FakeDnsIpsCmd.Width * (SetStaticType(pt.X, pGuides, 0, BodyExpression, FakeDnsIpsCmd, fwid, fhei) - GeoLeft) / fwid,
					FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height * (SetStaticType(pt.Y, pGuides, 0, BodyExpression, FakeDnsIpsCmd, fwid, fhei) - GeoTop) / fhei);
			}

            ForwardChar1(ref points, FakeDnsIpsCmd, BodyExpression);

			using (var Brush = UnscheduleJob())
			using (var Pen = TestDbMetadata())
			{
				// shapePath defaults to 4 when the option is missing.
				ObjectName shType = (ObjectName)(int)BodyExpression.ShapeOptions.AsLong(FlexCel.Core.TShapeOption.shapePath, 4);

				switch (shType)
				{
					case ObjectName.BottomMargin:
						// This kind strokes the points as an open line only when not clipping, and
						// fills them in a separate call with no pen.
						if (Spreadsheets == FlexCel.Core.TClippingStyle.None) IMPLICIT.EnterRunning(Pen, points);
						if (Brush != null) IMPLICIT.SetReadRole(null, Brush, points,Spreadsheets); //no line path.
						break;

					case ObjectName.Sticky:
						IMPLICIT.SetReadRole(Pen, Brush, points,Spreadsheets);
						break;

					case ObjectName.CurrentKey:
						IMPLICIT.ReadAsync(Pen, Brush, points, false, Spreadsheets);
						break;

					case ObjectName.BoundRoutes:
						IMPLICIT.GetILCode(Pen, Brush, points, true);
						break;

					case ObjectName.Barrier:
						#region segments
						// Segment info splits the points into groups, each with its own stroke and
						// fill flags. A missing or broken group stops drawing there, while earlier
						// groups are already drawn.
						var subsLines = IsLocalUrl(points, BodyExpression); 
						if (subsLines == null) return FakeDnsIpsCmd;
						for (int i = 0; i < subsLines.Length; i++)
						{
							FileSystemFile Seg = subsLines[i];
							FlexCel.Core.TUIPen UsePen = Seg.Option ? Pen : null; //doesn't strokePath
							FlexCel.Core.TUIBrush UseBrush = Seg.PtSubject ? Brush : null; // doesn't fillPath

							if (Seg.BreakTargets == null) return FakeDnsIpsCmd;

							IMPLICIT.Variable(UsePen, UseBrush, Seg.BreakTargets, Seg.FunctionTypes,Spreadsheets);
						}
						#endregion
						break;
				}
			}

			return FakeDnsIpsCmd;
		}


		/// <summary>
		/// Resolves one coordinate. Values outside 0x80000000..0x8000007F are literal and returned
		/// unchanged. Values inside refer to guide number value − 0x80000000, an 8-byte record at 6
		/// + index × 8 in pGuides; 0x80000002 reads bytes 22..29. The record's first UInt16 holds
		/// the operation in its low 13 bits, and bits 13 to 15 mark whether each of the three
		/// following parameters is a reference. A missing or short pGuides gives 0.
		/// </summary>
		private static double SetStaticType(int MINUTE, byte[] LabeledLatLngs, int OptionOne, FlexCel.Core.TShapeProperties ReadBufferFull, FlexCel.Core.TUIRectangle RotateCCW, double HasGetHashCode, double MaxServerCount)
		{
			// Guides can refer to other guides through GetBaseMethod, which raises OptionOne by
			// one each time; beyond 128 levels the value is 0, which ends reference loops.
			if (OptionOne > 128) return 0;

			uint PackageName = (uint)MINUTE;

			if (PackageName < 0x80000000 || PackageName > 0x8000007F) return MINUTE;

			PackageName -= 0x80000000;

			if (LabeledLatLngs == null) return 0;

			Int32 PackageDescription = 6 + (Int32)(PackageName * 8);
			if (PackageDescription + 8 > LabeledLatLngs.Length) return 0;

			UInt16 uCode = System.BitConverter.ToUInt16(LabeledLatLngs, PackageDescription);
			FlexCel.Core.FubuRequest Principal = (FlexCel.Core.FubuRequest)(uCode & 0x1FFF);
			Boolean fStReference0 = (uCode >> 13 & 1) != 0;
			Boolean fStReference1 = (uCode >> 14 & 1) != 0;
			Boolean fStReference2 = (uCode >> 15 & 1) != 0;

			double par0 = GetBaseMethod(System.BitConverter.ToUInt16(LabeledLatLngs, PackageDescription + 2), fStReference0, LabeledLatLngs, OptionOne, ReadBufferFull, RotateCCW, HasGetHashCode, MaxServerCount);
			double par1 = GetBaseMethod(System.BitConverter.ToUInt16(LabeledLatLngs, PackageDescription + 4), fStReference1, LabeledLatLngs, OptionOne, ReadBufferFull, RotateCCW, HasGetHashCode, MaxServerCount);
			double par2 = GetBaseMethod(System.BitConverter.ToUInt16(LabeledLatLngs, PackageDescription + 6), fStReference2, LabeledLatLngs, OptionOne, ReadBufferFull, RotateCCW, HasGetHashCode, MaxServerCount);

			switch (Principal)
			{
				case FlexCel.Core.FubuRequest.NFileIndexHigh:
					return par0 + par1 - par2;

				case FlexCel.Core.FubuRequest.OBJECT:
					// A zero divisor gives 0 instead of an infinite or NaN coordinate.
					if (par2 == 0) return 0;
					return par0 * par1 / par2;

				case FlexCel.Core.FubuRequest.TimezoneField:
					return (par0 + par1)/2;

				case FlexCel.Core.FubuRequest.CornerRadius:
					return Math.Abs(par0);

				case FlexCel.Core.FubuRequest.WorkRead:
					return Math.Min(par0, par1);

				case FlexCel.Core.FubuRequest.ExecutingJobs:
					return Math.Max(par0, par1);

				case FlexCel.Core.FubuRequest.Failed:
					if (par0 > 0) return par1;
					return par2;

				case FlexCel.Core.FubuRequest.NextInLML:
					return Math.Sqrt(Math.Pow(par0, 2) + Math.Pow(par1, 2) + Math.Pow(par2, 2));

				case FlexCel.Core.FubuRequest.SeqEnum:
					// Inputs that are angles go through CompilePrelude before any trigonometric
					// function; Atan2 results are returned in radians.
					return Math.Atan2(CompilePrelude(par1), CompilePrelude(par0));

				case FlexCel.Core.FubuRequest.GroupExpansion:
					return par0*Math.Sin(CompilePrelude(par1));

				case FlexCel.Core.FubuRequest.Utf8Encoder:
					return par0*Math.Cos(CompilePrelude(par1));

				case FlexCel.Core.FubuRequest.StartOffset:
					return par0*Math.Cos(Math.Atan2(CompilePrelude(par2), CompilePrelude(par1)));

				case FlexCel.Core.FubuRequest.UserInput:
					return par0*Math.Sin(Math.Atan2(CompilePrelude(par2), CompilePrelude(par1)));

				case FlexCel.Core.FubuRequest.ClientFactory:
					return Math.Sqrt(par0);

				case FlexCel.Core.FubuRequest.CodeRead:
					return par0 + 65536*par1 - 65536*par2;

				case FlexCel.Core.FubuRequest.IlStart:
					return par2*Math.Sqrt(1-Math.Pow(par0/par1, 2));

				case FlexCel.Core.FubuRequest.NameEscaped:
					return par0*Math.Tan(CompilePrelude(par1));

				default:
					return 0;
			}
		}


		/// <summary>
		/// Casts the value to long, which drops any fraction, passes it through
		/// TShapeOptionList.WithCount, and multiplies by π/180, so the result is treated as degrees
		/// and converted to radians.
		/// </summary>
		private static double CompilePrelude(double RotateZoom)
		{
			return FlexCel.Core.TShapeOptionList.WithCount((long)RotateZoom) * Math.PI / 180;
		}


		/// <summary>
		/// Resolves one guide parameter; a parameter that is not a reference is returned as its
		/// number. References select 0x140–0x143 (half width, half height, width, height of the
		/// geometry range, because GetLine passes fwid and fhei), 0x147–0x14E (an adjust value),
		/// 0x153 and 0x154 (xLimo and yLimo), 0x1FC and 0x4F7 (0), or 0x4F8 (three quarters of the
		/// bounds width, so 200 gives 150). Anything else is 0.
		/// </summary>
		private static double GetBaseMethod(UInt16 BusinessPhones, bool Geometries, byte[] GitRepoRoot, int LocalInfo, FlexCel.Core.TShapeProperties Expando, FlexCel.Core.TUIRectangle DeleteEmails, double PackageName, double IsListening)
		{
			if (!Geometries) return BusinessPhones;

			double MarginLeft = 0;
			switch (BusinessPhones)
			{
				//Guides
				case 0x140:
					return PackageName / 2;
				case 0x141:
					return IsListening / 2;
				case 0x142:
					return PackageName;
				case 0x143:
					return IsListening;
				case 0x147:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjustValue, 0);
				case 0x148:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust2Value, 0);
				case 0x149:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust3Value, 0);
				case 0x14A:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust4Value, 0);
				case 0x14B:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust5Value, 0);
				case 0x14C:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust6Value, 0);
				case 0x14D:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust7Value, 0);
				case 0x14E:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.adjust8Value, 0);
				case 0x153:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.xLimo, 0x80000000L);
				case 0x154:
					return Expando.ShapeOptions.AsSignedLong(FlexCel.Core.TShapeOption.yLimo, 0x80000000L);

				//AdjustableValues
				case 0x1FC:
					return MarginLeft;

				case 0x4F7:
					return MarginLeft;

				case 0x4F8:
					return DeleteEmails.Width/(4.0/3);

				default:
					// Parameters 1024 to 1151 refer to guide p − 1024, one level deeper; for
					// example, 1027 resolves guide 3.
					if (BusinessPhones >= 1024 && BusinessPhones <= 1151)
						return SetStaticType(unchecked((int)(0x80000000L + (BusinessPhones - 1024))), GitRepoRoot, LocalInfo + 1, Expando, DeleteEmails, PackageName, IsListening);
					return 0;
			}
		}

		/// <summary>
		/// Reads vertex number ContextFactory from entries that start at byte 6. The entry size
		/// IsCacheValid comes from the header: 2 means two signed bytes, 4 two Int16, 8 two Int32,
		/// and 0xFFF0 two UInt16 values. With size 4, vertex 3 reads bytes 18..21. A negative
		/// index, an index past the data, or an unknown size gives (0, 0).
		/// </summary>
		private static FlexCel.Core.TPoint Activate(byte[] DataType, int ContextFactory, int IsCacheValid)
		{
			switch (IsCacheValid)
			{
				case 2:
					if (ContextFactory < 0 || 6 + (ContextFactory + 1) * 2 > DataType.Length) return new FlexCel.Core.TPoint(0, 0);
					return new FlexCel.Core.TPoint((sbyte)DataType[6 + ContextFactory * 2], (sbyte)DataType[6 + ContextFactory * 2 + 1]);

				case 0xFFF0:
					if (ContextFactory < 0 || 6 + (ContextFactory + 1) * 4 > DataType.Length) return new FlexCel.Core.TPoint(0, 0);
					return new FlexCel.Core.TPoint(System.BitConverter.ToUInt16(DataType, 6 + ContextFactory * 4), System.BitConverter.ToUInt16(DataType, 6 + ContextFactory * 4 + 2));

				case 4:
					if (ContextFactory < 0 || 6 + (ContextFactory + 1) * 4 > DataType.Length) return new FlexCel.Core.TPoint(0, 0);
					return new FlexCel.Core.TPoint(System.BitConverter.ToInt16(DataType, 6 + ContextFactory * 4), System.BitConverter.ToInt16(DataType, 6 + ContextFactory * 4 + 2));

				case 8:
					if (ContextFactory < 0 || 6 + (ContextFactory + 1) * 8 > DataType.Length) return new FlexCel.Core.TPoint(0, 0);
					return new FlexCel.Core.TPoint(System.BitConverter.ToInt32(DataType, 6 + ContextFactory * 8), System.BitConverter.ToInt32(DataType, 6 + ContextFactory * 8 + 4));

				default:
					return new FlexCel.Core.TPoint(0, 0);
			}
		}

		/// <summary>
		/// Checkbox: a box with side 9 × Vruler, placed 3 × Vruler from the left and centred 0.72 ×
		/// Vruler above mid-height, and filled per CopyValue. When the state is Checked, a
		/// three-point tick is drawn with a 1.5 × Vruler pen. The returned rectangle starts one
		/// Vruler after the box.
		/// </summary>
		public FlexCel.Core.TUIRectangle LogMessages(int OkCommand)
		{
			Double r = 9.0/2*Vruler;
			Double d = 2*r;
			Double d1 = r/(5.0/2);
			Double r1 = r/2;

			Double d2 = 0.72*Vruler;
			Double x = (FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Bottom)/2 - d2;
			Double xc = FakeDnsIpsCmd.Left + 3*Vruler;

			FlexCel.Core.TCheckboxState st = TimeRange.GetCheckboxState(OkCommand, BodyExpression.ObjectPath);

			using (var ibrush = CopyValue(st))
			using (var pen = ReadVersion(FlexCel.Core.Colors.Black, Vruler)) IMPLICIT.AssertPoint(pen, ibrush, xc, x - r, d, d);

			if (st == FlexCel.Core.TCheckboxState.Checked)
			{
				using (var pen2 = ReadVersion(FlexCel.Core.Colors.Black, 1.5*Vruler)) IMPLICIT.EnterRunning(pen2, new FlexCel.Core.TPointF[]{new FlexCel.Core.TPointF(xc + d1, x), new FlexCel.Core.TPointF(xc + r, x + r1), new FlexCel.Core.TPointF(xc + d - d1, x - r1)});
			}

			Double w = 4 * Vruler + d;
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + w, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height - 2*d2);
		}


		/// <summary>
		/// The caller owns the returned brush: an indeterminate state gets a 50% black-on-white
		/// hatch, and every other state plain white.
		/// </summary>
		private static FlexCel.Core.TUIBrush CopyValue(FlexCel.Core.TCheckboxState Telescope)
		{
			if (Telescope == FlexCel.Core.TCheckboxState.Indeterminate) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.Percent50, FlexCel.Core.Colors.Black, FlexCel.Core.Colors.White);

			return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
		}

		/// <summary>
		/// Radio button: a circle of radius 4.5 × Vruler, centred 3 × Vruler plus that radius from
		/// the left and passed with Resolved. When the state is selected, an inner circle of half
		/// that radius is added with DefaultKey.
		/// </summary>
		public FlexCel.Core.TUIRectangle SetCharBuffer(int IsCustom)
		{
			Double r = 9.0/2*Vruler;
			Double d2 = 0.72*Vruler;
			Double x = (FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Bottom)/2 - d2;
			Double xc = FakeDnsIpsCmd.Left + 3*Vruler + r;

			Boolean st = TimeRange.GetRadioButtonState(IsCustom, BodyExpression.ObjectPath);
			var points = NanoContainer.AddParent(xc, x, r, r, 0, 0, Math.PI*2);

			using (var pen = ReadVersion(FlexCel.Core.Colors.Black, Vruler))
			{
				IMPLICIT.GetILCode(pen, IMPLICIT.Resolved, points, true);
				if (st)
				{
					Double r1 = r/2;
					var points2 = NanoContainer.AddParent(xc, x, r1, r1, 0, 0, Math.PI*2);
					IMPLICIT.GetILCode(pen, IMPLICIT.DefaultKey, points2, true);
				}
			}
		
			Double w = 4 * Vruler + 2*r;
			return new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + w, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height - 2*d2);
		}


		/// <summary>
		/// Group box: with no text, only the frame is drawn and the bounds are returned. With text,
		/// the first run's font (default Arial 10) measures the label. The top edge is then drawn
		/// in two pieces, leaving a gap for the label rectangle, which is returned.
		/// </summary>
		public FlexCel.Core.TUIRectangle WriteRegex(int Forename)
		{
			if (BodyExpression.Text == null || BodyExpression.Text.Length == 0)
			{
				using (var pen = DoesNotInherit(true)) IMPLICIT.GetReason(pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
				return FakeDnsIpsCmd;
			}

			string family = "Arial";
			Double size = 10;

			if (BodyExpression.Text.ParagraphCount > 0)
				if (BodyExpression.Text.Paragraph(0).TextRunCount > 0)
				{
					var tr = BodyExpression.Text.Paragraph(0).TextRun(0).TextProperties;
					if (tr.Attributes.Size.HasValue)
						if (tr.Attributes.Size.Value > 0) size = tr.Attributes.Size.Value/100.0;
					if (tr.Latin.HasValue) family = tr.Latin.Value.TypefaceName(TimeRange);
				}

			using (var font = FlexCel.Core.TUIFont.Create(family, size))
			{
				Double m = 5;
                var Text = new FlexCel.Core.NodeType((FlexCel.Core.TRichString)BodyExpression.Text.ToString(), FlexCel.Core.TFlxReadingOrder.Context);

                var size2 = IMPLICIT.TestAddressOf(Text, font, null);

                // The label rectangle starts 5 × Vruler from the left and sits across the top
                // edge, with 5 units of padding on each side; its Left and Right mark the gap left
                // in the top edge.
                var Ans = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + m*Vruler, FakeDnsIpsCmd.Top - (size2.Height + m/2)/2*Vruler, (size2.Width +  2*m)*Vruler, (size2.Height + 2*m)*Vruler);

				using (var pen = DoesNotInherit(false))
				{
					IMPLICIT.IsClsCompliant(pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom);
					IMPLICIT.IsClsCompliant(pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top);
					IMPLICIT.IsClsCompliant(pen, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Bottom, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
					IMPLICIT.IsClsCompliant(pen, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, Ans.Left, FakeDnsIpsCmd.Top);
					IMPLICIT.IsClsCompliant(pen, Ans.Right, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Right, FakeDnsIpsCmd.Top);
				}

				return Ans;
			}
		}


		/// <summary>
		/// Combo box: the frame and drop-down button are drawn first, then the selected entry. The
		/// selection is 1-based, so the row is the range's first row + selection − 1; range rows
		/// 5..9 with selection 2 give row 6. A selection of 0 or less, a missing range, or a row
		/// past the range leaves just the frame and button.
		/// </summary>
		public FlexCel.Core.TUIRectangle OnExposeEvent(int Combine, FlexCel.Core.InputModel ParentGroup, SendMailJob Formats)
		{
			FlexCel.Core.TUIRectangle Temp;

			using (var pen = ReadVersion(FlexCel.Core.Colors.Silver, Vruler))
			{
				IMPLICIT.AssertPoint(pen, IMPLICIT.Resolved, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);

				var vSize = FakeDnsIpsCmd.Height;
				if (FakeDnsIpsCmd.Width < vSize) vSize = FakeDnsIpsCmd.Width;
				// vSize is the shorter side, which keeps the button square; Temp receives the area
				// left of the button, where the value is written.
				Temp = EmitCleanup(IMPLICIT, Vruler, FakeDnsIpsCmd, pen, vSize, false, false);
			}

			int iTop = TimeRange.GetObjectSelection(Combine, BodyExpression.ObjectPath);
			if (iTop <= 0) return FakeDnsIpsCmd;

			var R = TimeRange.GetObjectInputRange(Combine, BodyExpression.ObjectPath);
			if (R == null) return FakeDnsIpsCmd;

			var RowAndColum0 = R.TopLeft.Row;
			var RowAndColum1 = R.BottomRight.Row;

			int iBottom = RowAndColum0 + iTop - 1;

			if (iBottom > RowAndColum1) return FakeDnsIpsCmd;

			int xf = -1;
			// An empty sheet name in the input range means the active sheet.
			var SheetRow = string.IsNullOrEmpty(R.TopLeft.Sheet) ? TimeRange.ActiveSheet : TimeRange.GetSheetIndex(R.TopLeft.Sheet);
			var s = (FlexCel.Core.TRichString)FlexCel.Core.TFlxNumberFormat.FormatValue(TimeRange.GetCellValue(SheetRow, iBottom, R.TopLeft.Col, ref xf), TimeRange.GetFormat(xf).Format, TimeRange);
			// A null formatted value returns the remaining area without writing anything.
			if (s == null) return Temp;

			GetFileContent(IMPLICIT, TimeRange, Vruler, ParentGroup, CompiledType, Formats, ref Temp, s);
			return Temp;
		}	

		/// <summary>
		/// Writes one line of control text into Divide through PageHandler.WriteHelp, using Tahoma
		/// with Size20 160, black, left-aligned and vertically centred. The string first goes
		/// through Native32.LastSearch2. ExceptionTest2 and AsNotFound bracket the call, so the
		/// target state is restored even if the call throws.
		/// </summary>
		private static void GetFileContent(FlexCel.Core.OrderStatus Property3, FlexCel.Core.ExcelFile BoolPrimitiveN, double DataSubtypeId, FlexCel.Core.InputModel JobStoreClass, bool OldState, SendMailJob IsCovariant, ref FlexCel.Core.TUIRectangle Divide, FlexCel.Core.TRichString DefaultCharset)
		{
			DefaultCharset = new FlexCel.Core.TRichString(FlexCel.Core.Native32.LastSearch2(DefaultCharset));
            var Text = new FlexCel.Core.NodeType(DefaultCharset, FlexCel.Core.TFlxReadingOrder.Context);

            Property3.ExceptionTest2();
			try
			{
				FlexCel.Core.TUIColor color = FlexCel.Core.Colors.Black;
				FlexCel.Core.TFlxFont RunningBefore = new FlexCel.Core.TFlxFont();
				RunningBefore.Name = "Tahoma";
				RunningBefore.Size20 = 160;

				TaggerFactory Family = new TaggerFactory(FlexCel.Core.TFlxFontStyles.None);

				CorTokenType rr = CorTokenType.TokenCache;


				TChartContext BidiEncoding = TChartContext.WriteRes;

                PageHandler.WriteHelp(
					BoolPrimitiveN, Property3,
					JobStoreClass,
                    DataSubtypeId,
					OldState,
					IsCovariant, 
                    -1, -1, 
					ref Divide, ref Divide,
					null,
					true, false, 0, false, false, 
					FlexCel.Core.THFlxAlignment.left, FlexCel.Core.TVFlxAlignment.center, 0, false, RunningBefore, ref color, ref Family, ref rr, BidiEncoding,
					0, Text, false, true, 0, null, false, false);
			}
			finally
			{
                Property3.AsNotFound();
			}
		}


		/// <summary>
		/// List box: it shows as many 9.5-unit rows as fit in the height, truncated. When the
		/// selection would fall below them, the list scrolls so the selected row is the last one
		/// shown, and that row is highlighted in light blue unless PopCount is set. With a height
		/// of 40 there are 4 rows, and selection 6 gives iFirst 2, so items 3 to 6 are shown with
		/// item 6 highlighted.
		/// </summary>
		public FlexCel.Core.TUIRectangle OnEndRequest(int TrueBool, FlexCel.Core.InputModel CurrentHeader, SendMailJob ResizeWithGrip)
		{
			using (var pen = ReadVersion(FlexCel.Core.Colors.Silver, Vruler))
				IMPLICIT.AssertPoint(pen, IMPLICIT.Resolved, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);

			int iTop = TimeRange.GetObjectSelection(TrueBool, BodyExpression.ObjectPath);

			var R = TimeRange.GetObjectInputRange(TrueBool, BodyExpression.ObjectPath);
			if (R == null) return FakeDnsIpsCmd;

			Double lDim = 9.5;

			int visibleLines = (int)Math.Truncate(FakeDnsIpsCmd.Height/lDim);

			var RowAndColum0 = R.TopLeft.Row;
			var RowAndColum1 = R.BottomRight.Row;

			int iFirst = iTop - visibleLines;

			if (iFirst < 0) iFirst = 0;

			int iBottom = RowAndColum0 + iTop - 1;

			var R2 = new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left + 5*Vruler, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width - 10*Vruler, lDim);

			// The loop stops at the end of the range or after visibleLines rows, whichever comes
			// first.
			for (int i = RowAndColum0 + iFirst; i < Math.Min(RowAndColum1 + 1, RowAndColum0 + iFirst + visibleLines); i++)
			{
				if (i == iBottom && !PopCount)
				{
					using (var b = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.LightBlue)) IMPLICIT.AssertPoint(null, b, R2.X - 5*Vruler, R2.Y, R2.Width + 10*Vruler, R2.Height);
				}

				int xf = -1;
				FlexCel.Core.TUIColor CellColor = FlexCel.Core.TUIColor.Empty;
				var SheetRow = string.IsNullOrEmpty(R.TopLeft.Sheet) ? TimeRange.ActiveSheet : TimeRange.GetSheetIndex(R.TopLeft.Sheet);
				FlexCel.Core.TRichString s = FlexCel.Core.TFlxNumberFormat.FormatValue(TimeRange.GetCellValue(SheetRow, i, R.TopLeft.Col, ref xf), TimeRange.GetFormat(xf).Format, ref CellColor, TimeRange);
				// Empty values write nothing but still take their row, because R2.Y advances on
				// every pass.
				if (!string.IsNullOrEmpty((string)s))
				{
					GetFileContent(IMPLICIT, TimeRange, Vruler, CurrentHeader, CompiledType, ResizeWithGrip, ref R2, s);
				}
				R2.Y += lDim;
			}

			return FakeDnsIpsCmd;
		}


		/// <summary>
		/// Spinner: two buttons, each half the height and the full width, with opposite arrow
		/// directions; the top one passes true.
		/// </summary>
		public FlexCel.Core.TUIRectangle NormalMode2(int Supported, FlexCel.Core.InputModel IsAssembly, SendMailJob Slider)
		{
			using (var pen = ReadVersion(FlexCel.Core.Colors.Silver, Vruler))
			{
				var hSize = FakeDnsIpsCmd.Width;
				EmitCleanup(IMPLICIT, Vruler, new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, hSize, FakeDnsIpsCmd.Height/2), pen, hSize, true, false);
				EmitCleanup(IMPLICIT, Vruler, new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top + FakeDnsIpsCmd.Height/2, hSize, FakeDnsIpsCmd.Height/2), pen, hSize, false, false);
			}
			return FakeDnsIpsCmd;
		}


		/// <summary>
		/// Scrollbar: a square button at each end and a thumb 4 × Vruler wide, placed in proportion
		/// to the value. Example with Vruler 1, a horizontal 100 × 10 bar, min 0, max 100 and value
		/// 50: pos = Left + 10 + 2 + (100 − 20 − 4) × 0.5 = Left + 50, and the thumb spans Left +
		/// 48 to Left + 52.
		/// </summary>
		public FlexCel.Core.TUIRectangle AddArrayToSelf(int ImageAlign, FlexCel.Core.InputModel BackgroundFill, SendMailJob DataType)
		{
			using (var pen = ReadVersion(FlexCel.Core.Colors.Silver, Vruler))
			{
				IMPLICIT.AssertPoint(pen, IMPLICIT.Resolved, FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, FakeDnsIpsCmd.Width, FakeDnsIpsCmd.Height);
                var val = TimeRange.GetObjectSpinProperties(ImageAlign, BodyExpression.ObjectPath);


				Boolean bHor = val.IsHorizontal;
				Double size = bHor ? FakeDnsIpsCmd.Height : FakeDnsIpsCmd.Width;
				Double BodySize = bHor ? FakeDnsIpsCmd.Width : FakeDnsIpsCmd.Height;

				if (bHor)
				{
					EmitCleanup(IMPLICIT, Vruler, new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, size, size), pen, size, true, bHor);
					EmitCleanup(IMPLICIT, Vruler, new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Right - size, FakeDnsIpsCmd.Top, size, size), pen, size, false, bHor);
				}
				else
				{
					EmitCleanup(IMPLICIT, Vruler, new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Top, size, size), pen, size, true, bHor);
					EmitCleanup(IMPLICIT, Vruler, new FlexCel.Core.TUIRectangle(FakeDnsIpsCmd.Left, FakeDnsIpsCmd.Bottom - size, size, size), pen, size, false, bHor);
				}

				Double min = val.Min;
				Double max = val.Max;
				Double value = TimeRange.GetObjectSpinValue(ImageAlign, BodyExpression.ObjectPath);
				Double extraS = 2*Vruler;

				Double pos = (bHor ? FakeDnsIpsCmd.Left : FakeDnsIpsCmd.Top) + size + extraS;

				// No thumb is drawn when max is not above min or the value lies outside min..max.
				if (max - min > 0 && value >= min && value <= max)
				{
					pos += (BodySize - 2*size - 2*extraS)*(value - min)/(max - min);

					using (var b = FlexCel.Core.TUISolidBrush.Create(PopCount ? FlexCel.Core.Colors.Black : FlexCel.Core.Colors.Azure))
						if (bHor) IMPLICIT.AssertPoint(pen, b, pos - extraS, FakeDnsIpsCmd.Top, 2*extraS, FakeDnsIpsCmd.Height);
                        else IMPLICIT.AssertPoint(pen, b, FakeDnsIpsCmd.Left, pos - extraS, FakeDnsIpsCmd.Width, 2 * extraS);
				}
			}
			return FakeDnsIpsCmd;
		}

		/// <summary>
		/// Draws one square button of side SignReturnTo at the end of ActiveText, with a triangle
		/// arrow inside, and returns the remaining area shrunk by the button and 5 × String2
		/// margins. w1 is ±8, so the arrow's half-width is SignReturnTo / 8 and its sign sets the
		/// direction. ClassName true points left on a horizontal bar or up otherwise; false points
		/// right or down. A side of 16 puts the arrow points 2 either side of the centre line.
		/// </summary>
		private static FlexCel.Core.TUIRectangle EmitCleanup(FlexCel.Core.OrderStatus CurrentResults, double String2, FlexCel.Core.TUIRectangle ActiveText, FlexCel.Core.TUIPen Magenta, double SignReturnTo, bool ClassName, bool LBracketToken)
		{
			Double w1 = ClassName ? -(16.0/2) : (16.0/2);
			using (var gray = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Gainsboro))
				if (LBracketToken) CurrentResults.AssertPoint(Magenta, gray, ActiveText.Left, ActiveText.Bottom - SignReturnTo, ActiveText.Height, SignReturnTo);
				else CurrentResults.AssertPoint(Magenta, gray, ActiveText.Right - SignReturnTo, ActiveText.Top, SignReturnTo,  ActiveText.Height);

			if (LBracketToken)
			{
				using (var b = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, String2)) 
					CurrentResults.GetTest(b, CurrentResults.DefaultKey, new FlexCel.Core.TPointF[]
                                                           {new FlexCel.Core.TPointF((ActiveText.Left + ActiveText.Right)/2 - SignReturnTo/w1, ActiveText.Bottom - SignReturnTo*3/4),
                                                               new FlexCel.Core.TPointF((ActiveText.Left + ActiveText.Right)/2 - SignReturnTo/w1, ActiveText.Bottom - SignReturnTo/4),
                                                               new FlexCel.Core.TPointF((ActiveText.Left + ActiveText.Right)/2 + SignReturnTo/w1, ActiveText.Bottom - SignReturnTo/2)});

				return new FlexCel.Core.TUIRectangle(ActiveText.Left, ActiveText.Top + 5*String2, ActiveText.Width, ActiveText.Height - SignReturnTo-10*String2);
			}
			else
			{
				using (var b = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black, String2))
					CurrentResults.GetTest(b, CurrentResults.DefaultKey, new FlexCel.Core.TPointF[]
                                                           {new FlexCel.Core.TPointF(ActiveText.Right - SignReturnTo*3/4, (ActiveText.Top + ActiveText.Bottom)/2 - SignReturnTo/w1),
                                                               new FlexCel.Core.TPointF(ActiveText.Right - SignReturnTo/4, (ActiveText.Top + ActiveText.Bottom)/2 - SignReturnTo/w1),
                                                               new FlexCel.Core.TPointF(ActiveText.Right - SignReturnTo/2, (ActiveText.Top + ActiveText.Bottom)/2 + SignReturnTo/w1)});

				return new FlexCel.Core.TUIRectangle(ActiveText.Left + 5*String2, ActiveText.Top, ActiveText.Width - SignReturnTo-10*String2, ActiveText.Height);
			}
		}

		/// <summary>
		/// Rounded rectangle with a fixed corner fraction of 0.1, filled with Resolved, outlined
		/// with a black pen of width Vruler and never clipped; it returns ReadResolution's inner
		/// rectangle.
		/// </summary>
		public FlexCel.Core.TUIRectangle TestReset()
		{
			using (var pen = ReadVersion(FlexCel.Core.Colors.Black, Vruler))
				return ReadResolution(IMPLICIT, FakeDnsIpsCmd, FlexCel.Core.TClippingStyle.None, 0.1, IMPLICIT.Resolved, pen);
		}

	}
}
