/*
 * Builds outline points for many preset shapes and hands them, with a pen, a brush and a clipping
 * style, to the OrderItem held in MinimumAge. It also renders embedded pictures, free-form
 * geometry decoded from vertex, segment and guide byte arrays, and form controls such as check
 * boxes, lists and spinners. The instance methods read the bounds in ImplFlags, the shape
 * properties in FastDecode and the clipping style in MethodDefSig, all inherited, and most return
 * the rectangle left for text. Static helpers write curves in a three-points-per-segment layout,
 * where straight segments repeat their endpoints. Pens and brushes are created per call and
 * disposed by using blocks.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Runtime.InteropServices;


namespace FlexCel.Render
{
	/// <summary>
	/// Subclass of ParensFixture with no fields of its own. Each instance method renders one shape
	/// kind inside ImplFlags, and the static members are shared point builders and byte-array
	/// decoders that the instance methods call.
	/// </summary>
	internal class Whatever : ParensFixture
	{
		/// <summary>
		/// Forwards every argument unchanged to ParensFixture; no extra setup happens here.
		/// </summary>
		public Whatever(OrderItem SqlDbType, ExcelFile Balance, TShapeProperties RetrieveRowKey, FileType JobHasFired, TUIRectangle CommitSequence, double StatsPeriodSec, TClippingStyle LocalVarToken)
			: base(SqlDbType, Balance, RetrieveRowKey, JobHasFired, CommitSequence, StatsPeriodSec, LocalVarToken)
		{
		}

		/// <summary>
		/// Draws a picture decoded from ServiceDocuments into ByServiceName. It applies the crop in
		/// DeleteArtifact, optionally converts to grayscale (DatabaseWrites) and then to bi-level
		/// (HasCookie), and passes the result to QueueVersion.GetDefault together with
		/// transparency, brightness, contrast, gamma and fill colour. ExternalException and
		/// FlexCelException are caught and reported through FlexCelTrace when UseV1MD5 is set, so
		/// one bad picture does not abort the rest of the rendering.
		/// </summary>
		internal static void FieldTests( OrderItem QueueVersion, TCropArea DeleteArtifact, long TaskArgs, int RAJUnlockToken, int ShapesArray, int NetworkFirmware, TUIColor SlipPathName, bool HasCookie, bool DatabaseWrites, TUIRectangle ByServiceName, MemoryStream ServiceDocuments)
		{ 
			// The caller has just written the bytes into the stream, so it must be rewound before
			// decoding reads from the current position.
			ServiceDocuments.Position = 0;
			
			// ConvertCase may hand back a rasterised replacement instead of the decoded image; the
			// using block owns whatever comes back and disposes it at the end.
			using (TUIImage SalespersonNumber = ConvertCase(ServiceDocuments, ByServiceName))
			{
				try 
				{ 
					// Stays true unless the crop values leave an empty or inverted source area;
					// when false the picture is skipped entirely rather than drawn distorted.
					bool CompanyPhone = true;
					
					// Without cropping, the source rectangle is the whole decoded image.
					TUIRectangle ForDescriptor = new TUIRectangle(0, 0, SalespersonNumber.Width, SalespersonNumber.Height);
				
					// Any non-zero crop edge switches to the scaled crop rectangle; negative crop
					// values are not rejected and give a source area larger than the image.
					if (DeleteArtifact.CropFromLeft != 0 ||  DeleteArtifact.CropFromRight != 0 || DeleteArtifact.CropFromTop != 0 || DeleteArtifact.CropFromBottom != 0)
					{
						double MaxLocal = SalespersonNumber.Height;
						// Crop values are scaled by size/65536, so a crop of 16384 on a
						// 300-pixel-high image removes 300/65536*16384 = 75 pixels.
						double ParsingRules = MaxLocal / 65536.0;
					
						double PackageKey = SalespersonNumber.Width;

						double ItemReturns = PackageKey / 65536.0;

						// Left and top offsets come straight from the crop; right and bottom edges
						// are the full size minus their crop.
						double RecvParseCount = DeleteArtifact.CropFromLeft * ItemReturns;
						double ObserverCount = DeleteArtifact.CropFromTop * ParsingRules;
						double HasDeclarationTypes = PackageKey - DeleteArtifact.CropFromRight * ItemReturns;
						double HasCoercermethodtypeParameters = MaxLocal - DeleteArtifact.CropFromBottom * ParsingRules;


						// Each test catches an edge pushed past its opposite. Example: width 100
						// with CropFromLeft 40000 and CropFromRight 30000 gives left 61.04 and
						// right 100-45.78 = 54.22, so the right edge is before the left one and
						// nothing is drawn.
						if (RecvParseCount > PackageKey) {CompanyPhone = false;}
						if (ObserverCount > MaxLocal) {CompanyPhone = false;}
						if (HasDeclarationTypes < RecvParseCount) {CompanyPhone = false;}
						if (HasCoercermethodtypeParameters < ObserverCount) {CompanyPhone = false;}
						
						// Width and height are the distances between the computed edges, not the
						// raw crop values.
						ForDescriptor = new TUIRectangle(RecvParseCount, ObserverCount, HasDeclarationTypes - RecvParseCount, HasCoercermethodtypeParameters - ObserverCount);
					}
					
					// Zero-sized source rectangles are skipped as well, which covers crops that
					// meet exactly.
					if (CompanyPhone && ForDescriptor.Width > 0 && ForDescriptor.Height > 0)
					{
						// BlushColor starts as the decoded image; any converted copy replaces it,
						// and only such copies are disposed here, because the original belongs to
						// the outer using block.
						TUIImage BlushColor = SalespersonNumber;
						
						try 
						{
							// After the grayscale conversion the pixels no longer match the
							// encoded bytes, so the stream is dropped and GetDefault receives null
							// instead of the original data.
							if (DatabaseWrites)
							{
								BlushColor = SalespersonNumber.ConvertToGrayscale();	
								ServiceDocuments = null;
							}

							// The bi-level conversion runs on whatever the grayscale step
							// produced, so with both flags set the bi-level image is made from the
							// grayscale copy.
							if (HasCookie)
							{
								ServiceDocuments = null;
								TUIImage ToInterface = BlushColor;
								try 
								{ 
									ToInterface = BlushColor.ConvertToBiLevel();
								}
								finally
								{
									// Releases the intermediate grayscale copy once the bi-level
									// image exists; the original decoded image is never disposed
									// in this block.
									if (BlushColor != SalespersonNumber) BlushColor.Dispose(); 
									BlushColor = ToInterface;
								}

							}
							// GetDefault receives the final image, the destination and source
							// rectangles, the colour adjustments and the stream, which is null
							// whenever a conversion happened.
							QueueVersion.GetDefault(BlushColor, ByServiceName, ForDescriptor, TaskArgs, RAJUnlockToken, ShapesArray, NetworkFirmware, SlipPathName, ServiceDocuments);
						}
						finally
						{
							// Runs even if GetDefault throws, so a converted copy never outlives
							// the call; the reference comparison keeps the original image out of
							// this disposal.
							if (BlushColor != SalespersonNumber) { BlushColor.Dispose(); BlushColor = null; }
						}
                    }
				}
				catch (ExternalException ex)
				{
					// Errors raised by the imaging layer become TRenderCorruptImageError trace
					// entries; with tracing off they are silently ignored.
					if (FlexCelTrace.UseV1MD5) FlexCelTrace.IsExtension(new TRenderCorruptImageError(ex.Message));
				}
                catch (FlexCelException ex)
				{
					// FlexCelException gets the same treatment, so both failure types leave the
					// caller running.
					if (FlexCelTrace.UseV1MD5) FlexCelTrace.IsExtension(new TRenderCorruptImageError(ex.Message));
				}
			}

		}

        /// <summary>
        /// Decodes Bucket into an image. If a metafile is more than twice the target rectangle in
        /// either direction, it is replaced by RasterMetafile(Queries) and the metafile is
        /// disposed; bitmaps are returned whatever their size. Example: target 100x50 and a 250x40
        /// metafile gives 250 &gt; 200, so it is rasterised.
        /// </summary>
        private static TUIImage ConvertCase(MemoryStream Bucket, TUIRectangle Queries)
        {
			TUIImage TempImage = TUIImage.FromStream(Bucket);
			try
			{

				// Images reporting no size skip the size test and are returned as decoded.
				if (TempImage.Width <= 0 || TempImage.Height <= 0) return TempImage;
				
				if (TempImage.Width > Queries.Width * 2 || TempImage.Height > Queries.Height * 2)
				{
					if (TempImage.IsMetafile)
					{	

						try
						{
							// The rasterised image is a new object; the decoded metafile is
							// released by the finally block below.
							return TempImage.RasterMetafile(Queries);
						}
						finally
						{
							// Disposes the metafile whether or not rasterising succeeded; setting
							// it to null keeps the outer catch from disposing it a second time.
							TempImage.Dispose(); TempImage = null;
						}
					}
				}

			}
			catch
			{
				// Any failure disposes the decoded image before rethrowing, so the caller never
				// receives or leaks a half-made image.
				if (TempImage != null) TempImage.Dispose();
				throw;
			}
			// Reached for bitmaps and for metafiles small enough to keep.
			return TempImage;
		}


		/// <summary>
		/// Collects the four crop options from CookieReader into a TCropArea; options that are
		/// absent stay 0, and present values are cast to int.
		/// </summary>
		private static TCropArea IsReadOnly(TShapeOptionList CookieReader)
		{
			TCropArea ParsingRules = new TCropArea();
			BsonReader HasCoercermethodtypeParameters = CookieReader[TShapeOption.cropFromRight];
			if (HasCoercermethodtypeParameters != null) 	ParsingRules.CropFromRight = (int)HasCoercermethodtypeParameters.Readable;
			
			HasCoercermethodtypeParameters = CookieReader[TShapeOption.cropFromTop];
			if (HasCoercermethodtypeParameters != null) 	ParsingRules.CropFromTop = (int)HasCoercermethodtypeParameters.Readable;

			HasCoercermethodtypeParameters = CookieReader[TShapeOption.cropFromLeft];
			if (HasCoercermethodtypeParameters != null) 	ParsingRules.CropFromLeft = (int)HasCoercermethodtypeParameters.Readable;

			HasCoercermethodtypeParameters = CookieReader[TShapeOption.cropFromBottom];
			if (HasCoercermethodtypeParameters != null) 	ParsingRules.CropFromBottom = (int)HasCoercermethodtypeParameters.Readable;
			
			return ParsingRules;
		}

		/// <summary>
		/// Renders an embedded picture shape. It fetches the image bytes through
		/// ExcelTuple0Data.GetImage into a memory stream, then draws background, picture and border
		/// in an order that depends on whether CmdPrototype.HeadersIndex equals
		/// MemberBase.UnaryAddress. A missing linked file is traced instead of thrown.
		/// </summary>
		internal void FindUsesLimit(IEmbeddedObjects ExcelTuple0Data, int SelectedState)
		{
			TXlsImgType OutRemainder = TXlsImgType.Unknown;
			// The stream is disposed by the using block on every path, including the caught
			// exception.
			using (MemoryStream StructProperties = new MemoryStream())
			{
				try
				{

					// GetImage fills the stream and sets OutRemainder; TXlsImgType.Unknown means
					// there is nothing to decode, and the picture step is then skipped.
					ExcelTuple0Data.GetImage(SelectedState, FastDecode.ObjectPath, ref OutRemainder, StructProperties, true);
					// GetImage leaves the position at the end of the written data, so it is
					// rewound before the pen and brush are created and the picture is read.
					StructProperties.Position = 0;
					using (TUIPen Reserved01 = ForBlobTraffic(false))
					using (TUIBrush IsInRange = TestAny(true))
					{
						// In this branch the fill, the picture and the border are issued in that
						// order, so the border lies on top of the picture.
						if (CmdPrototype.HeadersIndex == MemberBase.UnaryAddress)
						{
							if (IsInRange != null) MinimumAge.AllLogs(IsInRange, ImplFlags);
							// Option defaults are transparency -1, brightness 0, contrast
							// 0x00010000 and gamma 0. The pictureActive selectors 1 and 2 feed
							// HasCookie (bi-level) and DatabaseWrites (grayscale). The fill colour
							// is TUIColor.Empty here.
							if (OutRemainder != TXlsImgType.Unknown) FieldTests(MinimumAge, IsReadOnly(FastDecode.ShapeOptions), FastDecode.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), FastDecode.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), FastDecode.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x00010000), FastDecode.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, FastDecode.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), FastDecode.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), ImplFlags, StructProperties);
							if (Reserved01 != null) MinimumAge.ShouldBeFalse(Reserved01, ImplFlags.Left, ImplFlags.Top, ImplFlags.Width, ImplFlags.Height);
						}
						else
						{
							// In the other branch a shape with a pen gets only the brush call and
							// no picture. Otherwise the picture is drawn with the brush colour as
							// its fill colour.
							if (Reserved01 != null)
								MinimumAge.AllLogs(IsInRange, ImplFlags);
							else if (OutRemainder != TXlsImgType.Unknown)
							{
								// Gray is used when the brush is missing or is not a
								// TUISolidBrush.
								TUIColor OrderMap = Colors.Gray;

								TUISolidBrush SelectColumns = IsInRange as TUISolidBrush;
								if (SelectColumns != null) OrderMap = SelectColumns.Color;

								FieldTests(MinimumAge, IsReadOnly(FastDecode.ShapeOptions), FastDecode.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), FastDecode.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), FastDecode.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x00010000), FastDecode.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), OrderMap, FastDecode.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), FastDecode.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), ImplFlags, StructProperties);
							}
						}

					}
				}
				catch (FileNotFoundException ex) 
				{
					// A missing linked file becomes a TRenderErrorDrawingImageError trace entry
					// and nothing is drawn for the picture.
					if (FlexCelTrace.UseV1MD5) FlexCelTrace.IsExtension(new TRenderErrorDrawingImageError(ex.Message));
				}

			}

		}

        /// <summary>
        /// Builds an ellipse centred at (RepliesRed, ChildClauses) with radii EventPublisher and
        /// WaitToken. GetSession needs the box's top-left, which is the centre minus the radii:
        /// centre (10,10) with radii 3 and 2 gives the box (7,8) of size 6x4. It is passed to
        /// CommonMethods with a solid brush in the pen colour, and nothing is done when the pen is
        /// null.
        /// </summary>
        private static void GoSomewhere(OrderItem BothHander, TUIPen MasterNumber, double RepliesRed, double ChildClauses, double EventPublisher, double WaitToken)
        {
			TPointF[] LineNumbers = GetSession(RepliesRed - EventPublisher, ChildClauses - WaitToken, EventPublisher, WaitToken);

			// The temporary brush exists only for this call and is disposed right after it.
			if (MasterNumber != null)
			using (TUIBrush Tracker = TUISolidBrush.Create(MasterNumber.Color))
				BothHander.CommonMethods(MasterNumber, Tracker, LineNumbers);
		}

        /// <summary>
        /// Draws one arrowhead whose tip is (ElementEndpoint, CompanyPhone), oriented along the
        /// line from (SysMetricsChange, AutomaticCacheReady). UpdateCustomFields is the length
        /// measured along the line and IgnoreDuplicateEntries the half-width across it. Open arrows
        /// are stroked only when there is no clipping style; the other styles are filled with the
        /// pen colour.
        /// </summary>
        private static void VisitText(OrderItem PrivateRead, TUIPen ProvenancePath, double SysMetricsChange, double AutomaticCacheReady, double ElementEndpoint, double CompanyPhone, TArrowStyle NewClassIndex, double UpdateCustomFields, double IgnoreDuplicateEntries, TClippingStyle LoadConfigVars)
        {
			// TArrowStyle.None adds nothing and skips the geometry work.
			if (NewClassIndex == TArrowStyle.None) return;

			// Length of the line segment, used to normalise the direction vector.
			double EndMethod = Math.Sqrt((ElementEndpoint - SysMetricsChange) * (ElementEndpoint - SysMetricsChange) + (CompanyPhone - AutomaticCacheReady) * (CompanyPhone - AutomaticCacheReady));
			
			double FreeObjects = 0;
			// Each direction component stays 0 when its coordinates are equal, which also avoids
			// dividing by a zero length; when both points coincide every offset collapses onto the
			// tip. Example: from (0,0) to (3,4) gives length 5 and direction (0.6, 0.8).
			if (ElementEndpoint != SysMetricsChange) FreeObjects = (ElementEndpoint - SysMetricsChange) / EndMethod; 

			double BusinessLayer = 0;
			if (CompanyPhone != AutomaticCacheReady) BusinessLayer = (CompanyPhone - AutomaticCacheReady) / EndMethod; 

			// Oval heads are ellipses centred on the tip with radii length and width, so
			// GoSomewhere handles them and the polygon code is skipped.
			if (NewClassIndex == TArrowStyle.Oval)
			{
				GoSomewhere(PrivateRead, ProvenancePath, ElementEndpoint, CompanyPhone, UpdateCustomFields, IgnoreDuplicateEntries);
				return;
			}



			// Plain heads need three points; Stealth adds a notch point and Diamond needs four
			// corners.
			int LocationIndex = 3;
			if (NewClassIndex  == TArrowStyle.Stealth || NewClassIndex == TArrowStyle.Diamond) LocationIndex = 4;

			TPointF[] SourceFormat = new TPointF[LocationIndex];
			
			if (NewClassIndex == TArrowStyle.Diamond)
			{
				// The vector (BusinessLayer, -FreeObjects) is perpendicular to the line. Diamond
				// corners sit at plus and minus the width across the line and plus and minus the
				// length along it, all centred on the tip.
				SourceFormat[0] = new TPointF(ElementEndpoint + IgnoreDuplicateEntries * BusinessLayer, CompanyPhone - IgnoreDuplicateEntries * FreeObjects);
				SourceFormat[1] = new TPointF(ElementEndpoint + UpdateCustomFields * FreeObjects , CompanyPhone + UpdateCustomFields * BusinessLayer);
				SourceFormat[2] = new TPointF(ElementEndpoint - IgnoreDuplicateEntries * BusinessLayer, CompanyPhone + IgnoreDuplicateEntries*FreeObjects);
				SourceFormat[3] = new TPointF(ElementEndpoint - UpdateCustomFields * FreeObjects, CompanyPhone - UpdateCustomFields * BusinessLayer);
			}
			else
			{
				// Base corners lie twice the length back along the line and the width out on each
				// side, with the tip between them. Example: tip (10,0), direction (1,0), length
				// and width 2.8 give corners (4.4,-2.8) and (4.4,2.8).
				SourceFormat[0] = new TPointF(ElementEndpoint - 2 * UpdateCustomFields * FreeObjects + IgnoreDuplicateEntries * BusinessLayer, CompanyPhone - 2 * UpdateCustomFields * BusinessLayer - IgnoreDuplicateEntries*FreeObjects);
				SourceFormat[1] = new TPointF(ElementEndpoint, CompanyPhone);
				SourceFormat[2] = new TPointF(ElementEndpoint - 2 * UpdateCustomFields * FreeObjects - IgnoreDuplicateEntries * BusinessLayer, CompanyPhone - 2 * UpdateCustomFields * BusinessLayer+IgnoreDuplicateEntries*FreeObjects);
			}

			// The Stealth notch lies two thirds of the length back from the tip; it is placed
			// last, after the second base corner.
			if (NewClassIndex == TArrowStyle.Stealth) SourceFormat[3] = new TPointF(ElementEndpoint - UpdateCustomFields * 2/3 * FreeObjects, CompanyPhone - UpdateCustomFields * 2/3 * BusinessLayer);

			// Open heads are passed as an unclosed point list to NoCycle and are skipped entirely
			// when a clipping style is active.
			if (NewClassIndex == TArrowStyle.Open)
			{
				if (LoadConfigVars == TClippingStyle.None)
					PrivateRead.NoCycle(ProvenancePath, SourceFormat);	
			}
			else if (ProvenancePath != null)
			{
				// Closed heads get a solid brush in the pen colour, created and disposed around
				// the single PageData call.
				using (TUIBrush EndTime = TUISolidBrush.Create(ProvenancePath.Color))
					PrivateRead.PageData(ProvenancePath, EndTime, SourceFormat);	
			}
		}

        /// <summary>
        /// Plain rectangle: the brush goes to Transition with the clipping style. The pen outline
        /// goes to ShouldBeFalse only when no clipping style is set, because the outline takes no
        /// clipping argument. The brush is disposed before the pen is created.
        /// </summary>
        internal void BindOrderBy()
        { 
			using (TUIBrush HasAnsiFlag = PeekMode())
			{
				if (HasAnsiFlag != null)  MinimumAge.Transition(HasAnsiFlag, ImplFlags, MethodDefSig);
			}
			
			using (TUIPen Reserved01 = LanguageParse())
			{
				if (Reserved01 != null && MethodDefSig == TClippingStyle.None) MinimumAge.ShouldBeFalse(Reserved01, ImplFlags.X, ImplFlags.Y, ImplFlags.Width, ImplFlags.Height);
			}

		}

        /// <summary>
        /// Writes three points at SelectedState..SelectedState+2, continuing from point
        /// SelectedState-1: two control points and the end of a quarter-ellipse segment with x
        /// radius ValueString and y radius ClosePorts. StateInFlags chooses the direction on
        /// screen: 0 is +x,-y; 1 is +x,+y; 2 is -x,+y; 3 is -x,-y. The previous point must already
        /// be set and the array must reach SelectedState+2.
        /// </summary>
        private static void GetFieldSig(TPointF[] UnterminatedDirectives, int SelectedState, double ValueString, double ClosePorts, int StateInFlags)
        {
			// MigratedShell is the x sign, and Processed is the negated y sign. LockedMessage is 0
			// when the segment leaves horizontally (flags 1 and 3) and 1 when it leaves vertically
			// (flags 0 and 2).
			int MigratedShell = (StateInFlags <= 1) ? 1 : -1;
			int Processed = ((StateInFlags == 0) || (StateInFlags == 3)) ? 1 : -1;
			int LockedMessage = ((StateInFlags == 1) || (StateInFlags == 3)) ? 0 : 1;
			
			// Control points sit this fraction of the radius away from each end, along the
			// tangents.
			const double ControlPointFactor = 0.5541;

            double DirectlyBars = ControlPointFactor * ValueString * -Processed; 
			double CurrentCarrierShell = ControlPointFactor * ClosePorts * -MigratedShell;

			// The end point is written first because the second control point is measured from it.
			// Example: start (50,0), radii 50 and 30, flag 1 give end (100,30), first control
			// (77.705,0) and second control (100,13.377).
			UnterminatedDirectives[SelectedState + 2] = new TPointF(UnterminatedDirectives[SelectedState - 1].X + ValueString*MigratedShell, UnterminatedDirectives[SelectedState - 1].Y + ClosePorts*-Processed);
			UnterminatedDirectives[SelectedState]     = new TPointF(UnterminatedDirectives[SelectedState - 1].X + DirectlyBars*(1-LockedMessage), UnterminatedDirectives[SelectedState - 1].Y + CurrentCarrierShell*LockedMessage);
			UnterminatedDirectives[SelectedState + 1] = new TPointF(UnterminatedDirectives[SelectedState + 2].X + DirectlyBars * LockedMessage, UnterminatedDirectives[SelectedState + 2].Y + CurrentCarrierShell*(1 - LockedMessage));

		}

        /// <summary>
        /// Builds a full ellipse in the box with top-left (Statistics3G, WhyLogChanges) and
        /// half-sizes ThresholdZero and BaseBEntries, as 13 points. The path starts at top centre
        /// and runs through right, bottom and left back to top. Example: top-left (0,0) with
        /// half-sizes 50 and 30 puts the quarter ends at (100,30), (50,60), (0,30) and (50,0).
        /// </summary>
        private static TPointF[] GetSession(double Statistics3G, double WhyLogChanges, double ThresholdZero, double BaseBEntries)
        {	
			TPointF[] WriteControlPoints = new TPointF[13];
			// Start is the top centre: left edge plus the horizontal half-size.
			WriteControlPoints[0] = new TPointF(Statistics3G + ThresholdZero, WhyLogChanges);

			GetFieldSig(WriteControlPoints, 1, ThresholdZero, BaseBEntries, 1);
			GetFieldSig(WriteControlPoints, 4, ThresholdZero, BaseBEntries, 2);
			GetFieldSig(WriteControlPoints, 7, ThresholdZero, BaseBEntries, 3);
			GetFieldSig(WriteControlPoints, 10, ThresholdZero, BaseBEntries, 0);

			return WriteControlPoints;
		}

        /// <summary>
        /// Appends a straight segment in the three-point layout: it repeats the current last point
        /// as the first control, then adds the target twice. The list must already hold a point.
        /// </summary>
        private static void ReadOperator(List<TPointF> ReadingTemplate, double ApplyToUriResolver, double DisallowResourceRead)
        {
			ReadingTemplate.Add(ReadingTemplate[ReadingTemplate.Count - 1]);
			ReadingTemplate.Add(new TPointF(ApplyToUriResolver, DisallowResourceRead));
			ReadingTemplate.Add(ReadingTemplate[ReadingTemplate.Count - 1]);
		}
		
        /// <summary>
        /// Circular-corner shorthand for ChangeItemKey, with the same radius on both axes.
        /// </summary>
        private static void AsyncContinue(List<TPointF> WriteResponse, double ToUriResolver, double BareRequest, double ClusteredContent, int TrueValue)
        {
			ChangeItemKey(WriteResponse, ToUriResolver, BareRequest, ClusteredContent, ClusteredContent, TrueValue);
		}

        /// <summary>
        /// Appends a side that stops one radius short of the corner (DateExpiry, ByEmployeeId),
        /// then rounds the corner. Flag 1 is top-right, 2 bottom-right, 3 bottom-left and 0
        /// top-left, in the clockwise order HashAttribute walks. Example: corner (100,0), radius
        /// 10, flag 1 gives a line to (90,0) and an arc to (100,10).
        /// </summary>
        private static void ChangeItemKey(List<TPointF> ReadingTemplate, double DateExpiry, double ByEmployeeId, double VariableString, double RequestData, int Flag)
        {
			int AdjustX = (Flag == 1) ? -1 : ((Flag == 3) ? 1 : 0);
			int AdjustY = (Flag == 0) ? 1 : ((Flag == 2) ? -1 : 0);

			ReadOperator(ReadingTemplate, DateExpiry + AdjustX * VariableString, ByEmployeeId + AdjustY * RequestData);

			// A radius of zero on either axis leaves only the line, giving a sharp corner.
			if (VariableString > 0 && RequestData > 0)
			{
				// The scratch array is seeded with the path's current last point so GetFieldSig
				// can continue from it; index 0 is not copied back, so that point is not
				// duplicated.
				TPointF[] Internals = new TPointF[4];
				Internals[0] = ReadingTemplate[ReadingTemplate.Count - 1];
				GetFieldSig(Internals, 1, VariableString, RequestData, Flag);

				for (int i = 1; i < Internals.Length; i++)
				{
					ReadingTemplate.Add(Internals[i]);
				}
			}
		}

        /// <summary>
        /// Side-plus-corner shorthand for UpdateCaret, with equal x and y radii.
        /// </summary>
        private static void FindPort(TPointF[] ArenasIndexHint, int MissingAttribute, double LifetimeTicks, int ReportedByDisplayName, double CreamyLineNumbers, double Line2Text)
        {
			UpdateCaret(ArenasIndexHint, MissingAttribute, LifetimeTicks, LifetimeTicks, ReportedByDisplayName, CreamyLineNumbers, Line2Text);
		}

        /// <summary>
        /// Writes six points at ChildWorker..ChildWorker+5: a straight side from point
        /// ChildWorker-1 moved by (DepartmentId, PaidInFull), then a quarter arc with radii
        /// RemovedVisibility and ControlPointFactor in direction GoProfilerMethod. Calls at 1, 7,
        /// 13 and 19 after point 0 fill a closed 25-point path.
        /// </summary>
        private static void UpdateCaret(TPointF[] GoInMethodBase, int ChildWorker, double RemovedVisibility, double ControlPointFactor, int GoProfilerMethod, double DepartmentId, double PaidInFull)
        {
			// The side's first control equals its start and its second control (ChildWorker+2)
			// equals its end, which makes the segment straight.
			GoInMethodBase[ChildWorker] = GoInMethodBase[ChildWorker - 1];
			GoInMethodBase[ChildWorker + 1] = new TPointF(GoInMethodBase[ChildWorker - 1].X + DepartmentId, GoInMethodBase[ChildWorker - 1].Y + PaidInFull);
			GoInMethodBase[ChildWorker + 2] = GoInMethodBase[ChildWorker + 1];
			
			GetFieldSig(GoInMethodBase, ChildWorker + 3, RemovedVisibility, ControlPointFactor, GoProfilerMethod);
		}


        /// <summary>
        /// The adjustValue option, default 3424, divided by 10800 is the share of half the shorter
        /// side used as corner radius, about 0.317 by default. Drawing and the returned text
        /// rectangle come from Concat.
        /// </summary>
        internal TUIRectangle DoRound()
		{	
			double EmptyAlias = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424)) / 10800;

           
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
            {
				return Concat(MinimumAge, ImplFlags, MethodDefSig, EmptyAlias, HasAnsiFlag, Reserved01);
			}
		}

        /// <summary>
        /// Rounded rectangle with corner radius r = min(Width,Height)/2 * EmptyTemplate, starting
        /// at (X + r, Y) and running clockwise with convex corners. The returned text area is inset
        /// r/3 on every side. Example: 200x100 with 0.317 gives r = 15.85 and an inset of about
        /// 5.28.
        /// </summary>
        public static TUIRectangle Concat(OrderItem HttpSession, TUIRectangle PaidDate, TClippingStyle AccessCode, double EmptyTemplate, TUIBrush CorILFrame, TUIPen SubType)
        {
			double FirstNetTicks = Math.Min(PaidDate.Width, PaidDate.Height) / 2 * EmptyTemplate;
			
			TPointF[] LoadConfigSvc = new TPointF[25];
			LoadConfigSvc[0] = new TPointF(PaidDate.X + FirstNetTicks, PaidDate.Y);

			FindPort(LoadConfigSvc, 1, FirstNetTicks, 1, PaidDate.Width - 2 * FirstNetTicks, 0);
			FindPort(LoadConfigSvc, 7, FirstNetTicks, 2, 0, PaidDate.Height - 2 * FirstNetTicks);
			FindPort(LoadConfigSvc, 13, FirstNetTicks, 3, -(PaidDate.Width - 2 * FirstNetTicks), 0);
			FindPort(LoadConfigSvc, 19, FirstNetTicks, 0, 0, -(PaidDate.Height - 2 * FirstNetTicks));
			
			// The 25-point path goes to LoadFromJson with pen, brush and clipping style; either of
			// pen or brush may be null.
			HttpSession.LoadFromJson(SubType, CorILFrame, LoadConfigSvc, AccessCode);


            TUIRectangle AfterPeek = new TUIRectangle(PaidDate.X + FirstNetTicks/3, PaidDate.Y + FirstNetTicks/3, PaidDate.Width - 2 * FirstNetTicks/3, PaidDate.Height - 2 * FirstNetTicks/3);
			return AfterPeek;
		}

        /// <summary>
        /// Triangle with the apex at the top (no extra vertical flip).
        /// </summary>
        internal void Recall(double RemovalLength)
        {
			MovePosition(RemovalLength, false);
		}

        /// <summary>
        /// Triangle with the apex MaximumValue from the left edge on the top side and the base on
        /// the bottom side. FlipH mirrors it, and FlipV XOR ProjectionId puts the apex at the
        /// bottom. GetSubSystem is not called because flips are applied here. Example: bounds
        /// 0..100 by 0..50 with offset 30 gives (30,0), (0,50), (100,50); with FlipH the apex is
        /// (70,0).
        /// </summary>
        internal void MovePosition(double MaximumValue, bool ProjectionId)
        {
			TPointF[] TransformResult = new TPointF[3];


			double LowVersion = FastDecode.FlipH ? ImplFlags.Right : ImplFlags.Left;
			double ReverseProxy = FastDecode.FlipH ? ImplFlags.Left : ImplFlags.Right;
			double BaseVersion = (FastDecode.FlipV ^ ProjectionId) ? ImplFlags.Bottom : ImplFlags.Top;
			double AttributeNumber = (FastDecode.FlipV ^ ProjectionId) ? ImplFlags.Top : ImplFlags.Bottom;
			// Under FlipH the offset is measured from the right edge, so its sign is reversed.
			double UnblockAbsolute = FastDecode.FlipH ? -MaximumValue : MaximumValue;

			TransformResult[0] = new TPointF(LowVersion + UnblockAbsolute, BaseVersion);
			TransformResult[1] = new TPointF(LowVersion, AttributeNumber);
			TransformResult[2] = new TPointF(ReverseProxy , AttributeNumber);
				
				using (TUIBrush HasAnsiFlag = PeekMode())
				using (TUIPen Reserved01 = LanguageParse())
					MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, TransformResult, MethodDefSig);
		}

        internal TUIRectangle ShowUsage()
        {
			// adjustValue, default 10800, over 21600 is the apex position as a share of the width;
			// the default 0.5 gives an isosceles triangle.
			double SortedValue = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800)) / 21600;
			
			double NetReference = ImplFlags.Width * SortedValue;
			Recall(NetReference);

			// The text box moves with the apex by half its offset from centre, keeps a width of
			// 0.452*W and covers a third of the height starting at mid-height. Example: fraction
			// 0.5 and W 100 put its left edge about 27.4 from Left.
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + (SortedValue-0.5) * ImplFlags.Width/2+ImplFlags.Width/3.65, ImplFlags.Top + ImplFlags.Height/2, ImplFlags.Width*0.45205479452054792, ImplFlags.Height*1.0/3.0);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);				
			return BeforeRestore;
		}


        /// <summary>
        /// Right triangle: an offset of 0 puts the apex directly above the left base corner.
        /// </summary>
        internal TUIRectangle DelayNRequests()
        {
			Recall(0);

			TUIRectangle MutablePart = new TUIRectangle(ImplFlags.Left + ImplFlags.Width/8 , ImplFlags.Top + ImplFlags.Height*0.58, ImplFlags.Width*0.45, ImplFlags.Height*0.325);
			HandleProvider(ref MutablePart, ImplFlags, FastDecode);				
			return MutablePart;
		}

        /// <summary>
        /// Ellipse filling the bounds; the text area is inset by a sixth of the width and height on
        /// each side.
        /// </summary>
        internal TUIRectangle TestFunctions()
        {
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			TPointF[] SplitPart = GetSession(ImplFlags.X, ImplFlags.Y, AfterDeserialize, AfterLookupKey);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, SplitPart, MethodDefSig);
			}

			
			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
				
		}

        /// <summary>
        /// Arrow length multiplier; uses the same mapping as the width multiplier.
        /// </summary>
        private static double SetStatus(long IsDeleted)
        {
			return IListSyncRoot(IsDeleted);
		}

        /// <summary>
        /// Maps an arrow length or width option to a multiplier: 0 gives 1.8, 2 gives 4.2, and any
        /// other value, including the default 1, gives 2.8.
        /// </summary>
        private static double IListSyncRoot(long TypeToValidate)
        {
			double IsEmployee = 2.8;
			if (TypeToValidate == 0) 		IsEmployee = 1.8;
			else if (TypeToValidate == 2)   IsEmployee = 4.2;
			return IsEmployee;
		}

        /// <summary>
        /// Arrowheads for a straight line from (IterationCount, MotionUtil) to (IsFixedSize,
        /// SomeDate). The start head points at the first point from the second, and the end head
        /// points at the second point from the first.
        /// </summary>
        internal static void GetTuple(OrderItem TryBlock, TUIPen IsNoMangle, TShapeProperties Association, double IterationCount, double MotionUtil, double IsFixedSize, double SomeDate, TClippingStyle Interfaces)
        {
			ToLinkedList(TryBlock, IsNoMangle, Association, IterationCount, MotionUtil, IsFixedSize , SomeDate , IsFixedSize , SomeDate, IterationCount, MotionUtil, Interfaces);
		}

        /// <summary>
        /// Arrowheads for a point path. Because the three-point layout repeats points, each end
        /// looks inward for the nearest point that differs from it, so the heads get a real
        /// direction. Example: [A,A,B,C,C] gives i=2 and j=2, so the start head is oriented B→A and
        /// the end head B→C. Paths of fewer than two points get no heads.
        /// </summary>
        internal static void TestNotEmpty(OrderItem MaxDepth, TUIPen PointerRank, TShapeProperties DocumentHeight, TPointF[] ServiceBus, TClippingStyle IsCancel)
		{
			int Length = ServiceBus.Length;
			if (Length < 2) return;
			int i;
			// i stops at Length-1 and j at 0, so a path whose points are all equal still yields
			// valid indexes; the head direction is then zero.
			for (i = 1; i < Length - 1 && ServiceBus[i] == ServiceBus[0]; i++)
			{}
			int j;
			for (j = Length - 1; j > 0 && ServiceBus[j] == ServiceBus[Length -1]; j--)
			{}


			// Argument order: end head from ServiceBus[j] to the last point, start head from
			// ServiceBus[i] to the first point.
			ToLinkedList(MaxDepth, PointerRank, DocumentHeight, 
				ServiceBus[j].X, ServiceBus[j].Y, 
                ServiceBus[Length-1].X, ServiceBus[Length-1].Y,
				ServiceBus[i].X, ServiceBus[i].Y, 
                ServiceBus[0].X, ServiceBus[0].Y, 
				IsCancel);
		}

		/// <summary>
		/// Reads the start and end arrowhead styles (default 0, None) with their length and width
		/// options (default 1) and calls VisitText for each. The start head has its tip at
		/// (PropertyA, Param1) and comes from (OriginalString, SkipLockedRows). The end head has
		/// its tip at (PropertyChain, MessageFactory) and comes from (ConnectTimeout, ToolItem).
		/// </summary>
		internal static void ToLinkedList(OrderItem Implementation, TUIPen BucketColumn, TShapeProperties Headliner, double ConnectTimeout, double ToolItem, double PropertyChain, double MessageFactory, double OriginalString, double SkipLockedRows, double PropertyA, double Param1, TClippingStyle Corlib)
        {
			TArrowStyle LineStartArrowhead = (TArrowStyle)Headliner.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if (LineStartArrowhead != TArrowStyle.None)
			{
				long AlreadyHappens = Headliner.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				double GenericsVars = SetStatus(AlreadyHappens);

				AlreadyHappens = Headliner.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
				double Argument = IListSyncRoot(AlreadyHappens);

				VisitText(Implementation, BucketColumn, OriginalString, SkipLockedRows, PropertyA, Param1, LineStartArrowhead, GenericsVars, Argument, Corlib);
			}


			TArrowStyle LineEndArrowhead = (TArrowStyle)Headliner.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if (LineEndArrowhead != TArrowStyle.None)
			{
				long ClearValue = Headliner.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				double SwitchResult = SetStatus(ClearValue);

				ClearValue = Headliner.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
				double SubDirectory = IListSyncRoot(ClearValue);

				VisitText(Implementation, BucketColumn, ConnectTimeout, ToolItem, PropertyChain, MessageFactory, LineEndArrowhead, SwitchResult, SubDirectory, Corlib);
			}


		}


		/// <summary>
		/// Straight line from corner to opposite corner of the bounds, with flips applied here
		/// rather than through GetSubSystem. The line itself is issued only with no clipping style;
		/// the arrowheads are always requested. The text area is the whole bounds.
		/// </summary>
		internal TUIRectangle WriteUndefined()
		{			
			double LowVersion = FastDecode.FlipH ? ImplFlags.Right : ImplFlags.Left;
			double ReverseProxy = FastDecode.FlipH ? ImplFlags.Left : ImplFlags.Right;
			double BaseVersion = FastDecode.FlipV ? ImplFlags.Bottom : ImplFlags.Top;
			double AttributeNumber = FastDecode.FlipV ? ImplFlags.Top : ImplFlags.Bottom;

			using (TUIPen Reserved01 = LanguageParse())
			{
				if (MethodDefSig == TClippingStyle.None) MinimumAge.Filtered(Reserved01, LowVersion, BaseVersion, ReverseProxy, AttributeNumber);
				
				GetTuple(MinimumAge, Reserved01, FastDecode, LowVersion, BaseVersion, ReverseProxy, AttributeNumber, MethodDefSig);
			}

			return ImplFlags;
		}

        /// <summary>
        /// Diamond through the midpoints of the four sides; the text area is the central half-size
        /// rectangle.
        /// </summary>
        internal TUIRectangle WriteBlob()
        {
			TPointF[] Converted = new TPointF[4];

			Converted[0] = new TPointF(ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Top);
			Converted[1] = new TPointF(ImplFlags.Right, ImplFlags.Top + ImplFlags.Height/2);
			Converted[2] = new TPointF(ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Bottom);
			Converted[3] = new TPointF(ImplFlags.Left, ImplFlags.Top + ImplFlags.Height/2);

			GetSubSystem(ref Converted, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, Converted, MethodDefSig);
			
			TUIRectangle AfterDeserialize = new TUIRectangle(ImplFlags.Left + ImplFlags.Width/4, ImplFlags.Top + ImplFlags.Height/4, ImplFlags.Width/2, ImplFlags.Height/2);
			HandleProvider(ref AfterDeserialize, ImplFlags, FastDecode);		
			return AfterDeserialize;
		}


		/// <summary>
		/// Parallelogram: the top edge starts offset = adjustValue*W/21600 from the left and the
		/// bottom edge ends the same amount short of the right; the caller supplies the default.
		/// Example: 5400 on W 200 gives 50. The text area excludes the offset on both sides.
		/// </summary>
		internal TUIRectangle AddMethodName(long Nearest)
		{
			double FindUsedArguments = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Nearest)) * ImplFlags.Width/21600;
						
			TPointF[] Converted = new TPointF[4];

			Converted[0] = new TPointF(ImplFlags.Left + FindUsedArguments, ImplFlags.Top);
			Converted[1] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			Converted[2] = new TPointF(ImplFlags.Right - FindUsedArguments, ImplFlags.Bottom);
			Converted[3] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
			
			GetSubSystem(ref Converted, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, Converted, MethodDefSig);
			


			TUIRectangle AfterDeserialize = new TUIRectangle(ImplFlags.Left + FindUsedArguments, ImplFlags.Top, ImplFlags.Width - 2*FindUsedArguments, ImplFlags.Height);
			HandleProvider(ref AfterDeserialize, ImplFlags, FastDecode);		
			return AfterDeserialize;
		}

		
		/// <summary>
		/// Trapezoid whose bottom edge is narrowed by the offset on each side. When NavigateUri is
		/// set, BitwiseEnum further changes the points after GetSubSystem. The text area excludes
		/// the offset on both sides.
		/// </summary>
		internal TUIRectangle HandleTake(long ReturnToUrl, bool NavigateUri)
		{
			double TransientValue = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, ReturnToUrl)) * ImplFlags.Width/21600;
			

			TPointF[] Converted = new TPointF[4];

			Converted[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
			Converted[1] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			Converted[2] = new TPointF(ImplFlags.Right - TransientValue, ImplFlags.Bottom);
			Converted[3] = new TPointF(ImplFlags.Left + TransientValue, ImplFlags.Bottom);

			GetSubSystem(ref Converted, ImplFlags, FastDecode);

			if (NavigateUri) BitwiseEnum(ref Converted, ImplFlags);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, Converted, MethodDefSig);
			


			TUIRectangle AfterDeserialize = new TUIRectangle(ImplFlags.Left + TransientValue, ImplFlags.Top, ImplFlags.Width - 2*TransientValue, ImplFlags.Height);
			HandleProvider(ref AfterDeserialize, ImplFlags, FastDecode);		
			return AfterDeserialize;
		}

		/// <summary>
		/// Octagon made by cutting each corner by adjustValue (default 6171) * min(W,H)/21600. The
		/// text area is inset by half the cut.
		/// </summary>
		internal TUIRectangle TraceData()
		{
			double Error = Math.Min(ImplFlags.Width, ImplFlags.Height);
			double FirstStackErrors = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171)) * Error/21600;
			
			TPointF[] ValidateBest = new TPointF[8];

			ValidateBest[0] = new TPointF(ImplFlags.Left + FirstStackErrors, ImplFlags.Top);
			ValidateBest[1] = new TPointF(ImplFlags.Right - FirstStackErrors, ImplFlags.Top);

			ValidateBest[2] = new TPointF(ImplFlags.Right, ImplFlags.Top + FirstStackErrors);
			ValidateBest[3] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - FirstStackErrors);

			ValidateBest[4] = new TPointF(ImplFlags.Right - FirstStackErrors, ImplFlags.Bottom);
			ValidateBest[5] = new TPointF(ImplFlags.Left + FirstStackErrors, ImplFlags.Bottom);

			ValidateBest[6] = new TPointF(ImplFlags.Left, ImplFlags.Bottom - FirstStackErrors);
			ValidateBest[7] = new TPointF(ImplFlags.Left, ImplFlags.Top + FirstStackErrors);
			
			GetSubSystem(ref ValidateBest, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, ValidateBest, MethodDefSig);
			


			TUIRectangle AfterDeserialize = new TUIRectangle(ImplFlags.Left + FirstStackErrors/2, ImplFlags.Top + FirstStackErrors/2, ImplFlags.Width - FirstStackErrors, ImplFlags.Height - FirstStackErrors);
			HandleProvider(ref AfterDeserialize, ImplFlags, FastDecode);		
			return AfterDeserialize;
		}

		/// <summary>
		/// Hexagon with pointed ends at mid-height left and right; the slanted parts take
		/// adjustValue*W/21600 horizontally. The text area is inset by half that amount.
		/// </summary>
		internal TUIRectangle AddFileHandler(long EqualValidator)
		{
			double AfterRules = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, EqualValidator)) * ImplFlags.Width/21600;
			
			TPointF[] Converted = new TPointF[6];

			Converted[0] = new TPointF(ImplFlags.Left + AfterRules, ImplFlags.Top);
			Converted[1] = new TPointF(ImplFlags.Right - AfterRules, ImplFlags.Top);
			Converted[2] = new TPointF(ImplFlags.Right, ImplFlags.Top + ImplFlags.Height/2);
			Converted[3] = new TPointF(ImplFlags.Right - AfterRules, ImplFlags.Bottom);
			Converted[4] = new TPointF(ImplFlags.Left + AfterRules, ImplFlags.Bottom);
			Converted[5] = new TPointF(ImplFlags.Left, ImplFlags.Top + ImplFlags.Height/2);
			
			GetSubSystem(ref Converted, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, Converted, MethodDefSig);
			


			TUIRectangle AfterDeserialize = new TUIRectangle(ImplFlags.Left + AfterRules/2, ImplFlags.Top + AfterRules/2, ImplFlags.Width - AfterRules, ImplFlags.Height - AfterRules);
			HandleProvider(ref AfterDeserialize, ImplFlags, FastDecode);		
			return AfterDeserialize;
		}


		/// <summary>
		/// Pentagon with fixed proportions: shoulders 3/8 of the height down and bottom corners
		/// inset 6/31 of the width.
		/// </summary>
		internal TUIRectangle AddSameSign()
		{
			double PingablePackets = ImplFlags.Height*3.0/8;
			double InternalRunspaces = ImplFlags.Width*6.0/31;
			
			TPointF[] Converted = new TPointF[5];

			Converted[0] = new TPointF(ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Top);

			Converted[1] = new TPointF(ImplFlags.Right, ImplFlags.Top + PingablePackets);
			Converted[2] = new TPointF(ImplFlags.Right - InternalRunspaces, ImplFlags.Bottom);

			Converted[3] = new TPointF(ImplFlags.Left + InternalRunspaces, ImplFlags.Bottom);
			Converted[4] = new TPointF(ImplFlags.Left, ImplFlags.Top + PingablePackets);
			
			GetSubSystem(ref Converted, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, Converted, MethodDefSig);			


						
			// The text area starts two thirds of the way down to the shoulders and stays between
			// the bottom corners.
			TUIRectangle AfterDeserialize = new TUIRectangle(ImplFlags.Left + InternalRunspaces, ImplFlags.Top + PingablePackets*2.0/3, ImplFlags.Width - 2*InternalRunspaces, ImplFlags.Height - PingablePackets*2.0/3);
			HandleProvider(ref AfterDeserialize, ImplFlags, FastDecode);		
			return AfterDeserialize;
		}

		/// <summary>
		/// Plus sign of 12 points: each corner loses a square of side adjustValue (default 5400) *
		/// min(W,H)/21600, which is a quarter of the shorter side by default. The text area is the
		/// central square of the cross.
		/// </summary>
		internal TUIRectangle InitPorts()
		{
			double Error = Math.Min(ImplFlags.Width, ImplFlags.Height);
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)) * Error/21600;
			
			TPointF[] UpdateLocked = new TPointF[12];

			UpdateLocked[0] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top);
			UpdateLocked[1] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Top);

			UpdateLocked[2] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Top + AfterDeserialize);
			UpdateLocked[3] = new TPointF(ImplFlags.Right, ImplFlags.Top + AfterDeserialize);


			UpdateLocked[4] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - AfterDeserialize);
			UpdateLocked[5] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);


			UpdateLocked[6] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Bottom);
			UpdateLocked[7] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom);

			UpdateLocked[8] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);
			UpdateLocked[9] = new TPointF(ImplFlags.Left, ImplFlags.Bottom - AfterDeserialize);

			UpdateLocked[10] = new TPointF(ImplFlags.Left, ImplFlags.Top + AfterDeserialize);
			UpdateLocked[11] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + AfterDeserialize);
			
			
			GetSubSystem(ref UpdateLocked, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, UpdateLocked, MethodDefSig);			


						
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + AfterDeserialize, ImplFlags.Width - 2*AfterDeserialize, ImplFlags.Height - 2*AfterDeserialize);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Cylinder-like outline with elliptical caps of height v = adjustValue*H/21600. The
		/// 19-point body runs up the left side, over the top half of the top ellipse, down the
		/// right side and around the bottom. The 7-point second path, the lower half of the top
		/// ellipse, is sent again with a null brush only when TestSeconds accepts that a brush
		/// exists.
		/// </summary>
		internal TUIRectangle GetScopeProps()
		{
			double InstanceValue = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400))  * ImplFlags.Height/21600;
			
			TPointF[] BeforeRule01 = new TPointF[19];

			BeforeRule01[0] = new TPointF(ImplFlags.X, ImplFlags.Bottom - InstanceValue/2);

			// The left side rises H - v from (X, Bottom - v/2) to (X, Top + v/2) and arcs to top
			// centre; the call at 7 finishes at (Right, Top + v/2).
			UpdateCaret(BeforeRule01, 1, ImplFlags.Width/2, InstanceValue/2, 0, 0, -(ImplFlags.Height - InstanceValue));
			GetFieldSig(BeforeRule01, 7, ImplFlags.Width/2, InstanceValue/2, 1);

			// The right side descends by H - v and arcs to bottom centre; the final arc returns to
			// the start point.
			UpdateCaret(BeforeRule01, 10, ImplFlags.Width/2, InstanceValue/2, 2, 0, ImplFlags.Height - InstanceValue);
			GetFieldSig(BeforeRule01, 16, ImplFlags.Width/2, InstanceValue/2, 3);
			
			GetSubSystem(ref BeforeRule01, ImplFlags, FastDecode);
			
			TPointF[] BeforeRule02 = new TPointF[7];

			// Runs from (Right, Top + v/2) through (centre, Top + v) to (X, Top + v/2).
			BeforeRule02[0] = new TPointF(ImplFlags.Right, ImplFlags.Top + InstanceValue/2);
			
			GetFieldSig(BeforeRule02, 1, ImplFlags.Width/2, InstanceValue/2, 2);
			GetFieldSig(BeforeRule02, 4, ImplFlags.Width/2, InstanceValue/2, 3);
			
			GetSubSystem(ref BeforeRule02, ImplFlags, FastDecode);
			
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				if (TestSeconds(HasAnsiFlag != null)) MinimumAge.LoadFromJson(Reserved01, null, BeforeRule02, MethodDefSig);
			}
			
			// The text area starts below the top cap and leaves room for the bottom cap, giving a
			// height of H - 1.5v.
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left, ImplFlags.Top + InstanceValue, ImplFlags.Width, ImplFlags.Height - InstanceValue*3/2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}


        /// <summary>
        /// Shifts one colour channel by a level: 2 and 1 lighten, -1 and -2 darken, any other level
        /// leaves it unchanged. The result is clamped to 0..255. Examples for 100: level 2 gives
        /// round(101.49+60.47) = 162, 1 gives ceil(100+50-20) = 130, -1 gives round(80.42) = 80, -2
        /// gives round(59.88) = 60.
        /// </summary>
        internal static int AddText(int Images, int Repositories)
        {
            int Base = Images;
			switch (Repositories)
            {
                case 2:
					Base = (int)(Math.Round(101.4900 + Images * 0.6047));
                    break;
                case 1:
					Base = (int)(Math.Ceiling(Images + 50 - Images / 5.0));
                    break;
                case -1:
					Base = (int)(Math.Round(0.1113 + Images * 0.8031));
                    break;
                case -2:
					Base = (int)(Math.Round(-0.1184 + Images * 0.6));
                    break;
            }

            if (Base > 255) return 255;
            if (Base < 0) return 0;

            return Base;
        }
		
        /// <summary>
        /// Same as FindSeatTypes but always adjusts, whatever HeadersIndex is.
        /// </summary>
        private static TUIBrush Unmap1(TUIBrush ChildrenTokens, ref TUIBrush RangeStart, int IsLaunchingNew)
        {
            return FindSeatTypes(ChildrenTokens, ref RangeStart, IsLaunchingNew, MemberBase.UnaryAddress);
        }

        /// <summary>
        /// Returns the brush unchanged unless Element is UnaryAddress and the brush is a
        /// TUISolidBrush. In that case it builds a new brush with each RGB channel passed through
        /// AddText and the alpha kept. The new brush is stored in CurrentManager so the caller can
        /// dispose it. A null brush comes back as null.
        /// </summary>
        private static TUIBrush FindSeatTypes(TUIBrush NormalizedUri, ref TUIBrush CurrentManager, int KeyRemapMode, MemberBase Element)
        {
            if (Element != MemberBase.UnaryAddress) return NormalizedUri;

            TUISolidBrush PrimaryNoc = NormalizedUri as TUISolidBrush;
            if (PrimaryNoc != null)
            {
                TUIColor SourceIdName = PrimaryNoc.Color;
                CurrentManager = TUISolidBrush.Create(TUIColor.FromArgb(SourceIdName.A, AddText(SourceIdName.R, KeyRemapMode), AddText(SourceIdName.G, KeyRemapMode), AddText(SourceIdName.B, KeyRemapMode)));
                return CurrentManager;
            }

            return NormalizedUri;
        }

        /// <summary>
        /// Box shown with three faces: front rectangle, top face and right side, with depth d =
        /// adjustValue (default 5400) * min(W,H)/21600. When HeadersIndex is UnaryAddress, the top
        /// uses the brush lightened by level 1 and the side darkened by level -1.
        /// </summary>
        internal TUIRectangle BindAggregate()
		{
			double UnsetFlags = Math.Min(ImplFlags.Width, ImplFlags.Height);
			double FullPathForBitemporalServiceInterface = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)) * UnsetFlags/21600;


			TPointF[] IsStub0 = new TPointF[4];

			IsStub0[0] = new TPointF(ImplFlags.Left, ImplFlags.Top + FullPathForBitemporalServiceInterface);
			
			IsStub0[1] = new TPointF(ImplFlags.Right - FullPathForBitemporalServiceInterface, ImplFlags.Top + FullPathForBitemporalServiceInterface);
			IsStub0[2] = new TPointF(ImplFlags.Right - FullPathForBitemporalServiceInterface, ImplFlags.Bottom);


			IsStub0[3] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);

			GetSubSystem(ref IsStub0, ImplFlags, FastDecode);
			


			TPointF[] IsStub1 = new TPointF[4];

			IsStub1[0] = new TPointF(ImplFlags.Left, ImplFlags.Top + FullPathForBitemporalServiceInterface);
			IsStub1[1] = new TPointF(ImplFlags.Right - FullPathForBitemporalServiceInterface, ImplFlags.Top + FullPathForBitemporalServiceInterface);	
			IsStub1[2] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			IsStub1[3] = new TPointF(ImplFlags.Left + FullPathForBitemporalServiceInterface, ImplFlags.Top);

			GetSubSystem(ref IsStub1, ImplFlags, FastDecode);

			TPointF[] IsStub2 = new TPointF[4];

			IsStub2[0] = new TPointF(ImplFlags.Right - FullPathForBitemporalServiceInterface, ImplFlags.Top + FullPathForBitemporalServiceInterface);
			IsStub2[1] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			IsStub2[2] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - FullPathForBitemporalServiceInterface);
			IsStub2[3] = new TPointF(ImplFlags.Right - FullPathForBitemporalServiceInterface, ImplFlags.Bottom);

			GetSubSystem(ref IsStub2, ImplFlags, FastDecode);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, IsStub0, MethodDefSig);
				// Each adjusted brush is disposed in its own finally block right after its face is
				// issued, so no temporary brush outlives its face.
				TUIBrush ImmutableParams = null;
				try 
				{
					TUIBrush IsInRange = FindSeatTypes(HasAnsiFlag, ref ImmutableParams, 1, CmdPrototype.HeadersIndex);
					MinimumAge.AddConstructor(Reserved01, IsInRange, IsStub1, MethodDefSig);
				}
				finally
				{
					if (ImmutableParams != null) ImmutableParams.Dispose();
					ImmutableParams = null;
				}

				TUIBrush FallenAngel = null;
				try 
				{
					TUIBrush ErrorCLR = FindSeatTypes(HasAnsiFlag, ref FallenAngel, -1, CmdPrototype.HeadersIndex);
					MinimumAge.AddConstructor(Reserved01, ErrorCLR, IsStub2, MethodDefSig);
				}
				finally
				{
					if (FallenAngel != null) FallenAngel.Dispose();
					FallenAngel = null;
				}
				
			}




			// The text area is the front face.
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left, ImplFlags.Top + FullPathForBitemporalServiceInterface, ImplFlags.Width - FullPathForBitemporalServiceInterface, ImplFlags.Height - FullPathForBitemporalServiceInterface);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}


		/// <summary>
		/// Bevelled rectangle with inset d = adjustValue (default 2700) * min(W,H)/21600, an eighth
		/// of the shorter side by default. With HeadersIndex equal to UnaryAddress, an inner
		/// rectangle and four edge faces are drawn at levels top +1, right -2, bottom -1 and left
		/// +2. Otherwise a plain rectangle is drawn, with the same inset text area.
		/// </summary>
		internal TUIRectangle ModifyStack()
		{
			double Error = Math.Min(ImplFlags.Width, ImplFlags.Height);
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700)) * Error/21600;

			if (CmdPrototype.HeadersIndex == MemberBase.UnaryAddress)
			{
				TPointF[] CellParser0 = new TPointF[4];

				CellParser0[0] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + AfterDeserialize);
				CellParser0[1] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Top + AfterDeserialize);
				CellParser0[2] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);
				CellParser0[3] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);

				GetSubSystem(ref CellParser0, ImplFlags, FastDecode);


				TPointF[] CellParser1 = new TPointF[4];

				CellParser1[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
				CellParser1[1] = new TPointF(ImplFlags.Right, ImplFlags.Top);
				CellParser1[2] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Top + AfterDeserialize);
				CellParser1[3] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + AfterDeserialize);

				GetSubSystem(ref CellParser1, ImplFlags, FastDecode);
				
				TPointF[] CellParser2 = new TPointF[4];

				CellParser2[0] = new TPointF(ImplFlags.Right, ImplFlags.Top);
				CellParser2[1] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);
				CellParser2[2] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);
				CellParser2[3] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Top + AfterDeserialize);

				GetSubSystem(ref CellParser2, ImplFlags, FastDecode);

				TPointF[] CellParser3 = new TPointF[4];
	
				CellParser3[0] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);
				CellParser3[1] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
				CellParser3[2] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);
				CellParser3[3] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);
				
				GetSubSystem(ref CellParser3, ImplFlags, FastDecode);

				TPointF[] CellParser4 = new TPointF[4];

				CellParser4[0] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
				CellParser4[1] = new TPointF(ImplFlags.Left, ImplFlags.Top);
				CellParser4[2] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + AfterDeserialize);
				CellParser4[3] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom - AfterDeserialize);

				GetSubSystem(ref CellParser4, ImplFlags, FastDecode);

				using (TUIBrush HasAnsiFlag = PeekMode())
				using (TUIPen Reserved01 = LanguageParse())
				{
				
					MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, CellParser0, MethodDefSig);
					
					TUIBrush EnumValue = null;
					try
					{
						// Inside this branch HeadersIndex already equals UnaryAddress, so
						// FindSeatTypes adjusts here just as Unmap1 does below.
						TUIBrush KeyText = FindSeatTypes(HasAnsiFlag, ref EnumValue, 1, CmdPrototype.HeadersIndex);
						MinimumAge.AddConstructor(Reserved01, KeyText, CellParser1, MethodDefSig);
					}
					finally
					{
						if (EnumValue != null) EnumValue.Dispose(); 
						EnumValue = null;
					}
			
					TUIBrush PropertyValue = null;
					try
					{
						TUIBrush ParameterValue = FindSeatTypes(HasAnsiFlag, ref PropertyValue, -2, CmdPrototype.HeadersIndex);
						MinimumAge.AddConstructor(Reserved01, ParameterValue, CellParser2, MethodDefSig);
					}
					finally
					{
						if (PropertyValue != null) PropertyValue.Dispose(); 
						PropertyValue = null;
					}
					
					TUIBrush PackageIdName = null;
					try
					{
						TUIBrush DocumentList = Unmap1(HasAnsiFlag, ref PackageIdName, -1);
						MinimumAge.AddConstructor(Reserved01, DocumentList, CellParser3, MethodDefSig);
					}
					finally
					{
						if (PackageIdName != null) PackageIdName.Dispose(); 
						PackageIdName = null;
					}
					
					TUIBrush ImposedInFlags = null;
					try
					{
						TUIBrush IsPointer = Unmap1(HasAnsiFlag, ref ImposedInFlags, 2);
						MinimumAge.AddConstructor(Reserved01, IsPointer, CellParser4, MethodDefSig);
					}
					finally
					{
						if (ImposedInFlags != null) ImposedInFlags.Dispose(); 
						ImposedInFlags = null;
					}
				}
			}
			else
			{
				// Without the bevel the full bounds are issued as one rectangle.
				TPointF[] CellParser0 = new TPointF[4];

				CellParser0[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
				CellParser0[1] = new TPointF(ImplFlags.Right, ImplFlags.Top);
				CellParser0[2] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);				
				CellParser0[3] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);

				using (TUIBrush HasAnsiFlag = PeekMode())
				using (TUIPen Reserved01 = LanguageParse())
				{
					MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, CellParser0, MethodDefSig);
				}
			}


		
				
			TUIRectangle FinalPath = new TUIRectangle(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + AfterDeserialize, ImplFlags.Width - 2*AfterDeserialize, ImplFlags.Height - 2*AfterDeserialize);
			HandleProvider(ref FinalPath, ImplFlags, FastDecode);		
			return FinalPath;
		}

		/// <summary>
		/// Rectangle with a folded bottom-right corner. The fold takes 1 - adjustValue/21600 of the
		/// width and the height, which is 0.125 by default (18900). The main outline is a
		/// five-point shape; the seven-point fold curve uses a brush darkened by level -1 and is
		/// sent only when TestSeconds accepts that a brush exists.
		/// </summary>
		internal TUIRectangle ClusterRecover()
		{
			double Preview01 = 1-((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900)) / 21600;
			
			double AfterRestore = Preview01 * ImplFlags.Width;
			double FinishTotal = Preview01 * ImplFlags.Height;

			TPointF[] TransformParams0 = new TPointF[5];

			TransformParams0[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
			TransformParams0[1] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			TransformParams0[2] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - FinishTotal);
			TransformParams0[3] = new TPointF(ImplFlags.Right - AfterRestore, ImplFlags.Bottom);
			TransformParams0[4] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);

			GetSubSystem(ref TransformParams0, ImplFlags, FastDecode);

			TPointF[] TransformParams1 = new TPointF[7];

			TransformParams1[0] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - FinishTotal);
			TransformParams1[1] = new TPointF(ImplFlags.Right - AfterRestore*2.0/4, ImplFlags.Bottom - FinishTotal*3.0/4);
			TransformParams1[2] = new TPointF(ImplFlags.Right - AfterRestore*3.0/4, ImplFlags.Bottom - FinishTotal*7.0/8);
			TransformParams1[3] = new TPointF(ImplFlags.Right - AfterRestore*3.0/4, ImplFlags.Bottom - FinishTotal);
			// Points 1..3 form the curve; repeating points 3 and 5 makes the segment to the fold
			// corner straight.
			TransformParams1[4] = TransformParams1[3];
			TransformParams1[5] = new TPointF(ImplFlags.Right - AfterRestore, ImplFlags.Bottom);
			TransformParams1[6] = TransformParams1[5];

			GetSubSystem(ref TransformParams1, ImplFlags, FastDecode);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, TransformParams0, MethodDefSig);
				if (TestSeconds(HasAnsiFlag != null))
				{
					TUIBrush IsInRange = null;
					try
					{
						TUIBrush KeyText = Unmap1(HasAnsiFlag, ref IsInRange, -1);
						MinimumAge.LoadFromJson(Reserved01, KeyText, TransformParams1, MethodDefSig);
					}
					finally
					{
						if (IsInRange != null) IsInRange.Dispose(); 
						IsInRange = null;
					}
				}
			}


			// The text area stops above the fold.
			TUIRectangle FinalPath = new TUIRectangle(ImplFlags.Left, ImplFlags.Top, ImplFlags.Width, ImplFlags.Height - FinishTotal);
			HandleProvider(ref FinalPath, ImplFlags, FastDecode);		
			return FinalPath;
		}

		/// <summary>
		/// An outer ellipse, two small ellipses mirrored across the vertical centre line, and a
		/// curve across the lower part. The curve bends up or down by VersionMinor. The small
		/// ellipses use a brush darkened by level -1, and the curve goes without a brush. Curve and
		/// small ellipses are sent only when TestSeconds accepts that a brush exists.
		/// </summary>
		internal TUIRectangle EndScope()
		{
			// VersionMinor = (adjustValue - 16500)/10000*H: the default 17400 gives 0.09*H, and
			// 16500 gives a flat line.
			double VersionMinor = (((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400)) - 16500)/10000*ImplFlags.Height;
							
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			TPointF[] IdentifierIndex = GetSession(ImplFlags.X, ImplFlags.Y, AfterDeserialize, AfterLookupKey);
			
			double LowerBase = AfterDeserialize*2/17;
			double AfterProcess = AfterLookupKey*2/17;

			// The small ellipse's box starts at 9/31 of the width and 5/17 of the height, with
			// radii W/17 and H/17.
			TPointF[] RightParts = GetSession(ImplFlags.X + ImplFlags.Width*9.0/31, ImplFlags.Y + ImplFlags.Height*5.0/17, LowerBase, AfterProcess);

			TPointF[] RightParts1 = new TPointF[RightParts.Length];

			for (int i = 0; i < RightParts.Length; i++)
			{
				// Mirrors across the vertical centre line with x' = Left + Right - x; for Left 0
				// and Right 100, x 30 becomes 70.
				RightParts1[i] = new TPointF(ImplFlags.Left + ImplFlags.Right - RightParts[i].X, RightParts[i].Y);
			}
		

			GetSubSystem(ref RightParts, ImplFlags, FastDecode);
			GetSubSystem(ref RightParts1, ImplFlags, FastDecode);
			
			double RecentLength = ImplFlags.Width/4;
			// The curve spans from a quarter width in on one side to a quarter width in on the
			// other. A negative VersionMinor starts on the left and bows upward on screen;
			// otherwise it starts on the right and bows downward.
			double InconsistentError = (VersionMinor < 0) ? ImplFlags.Left + RecentLength : ImplFlags.Right - RecentLength;


			TPointF[] SetupCompressor = new TPointF[7];

			SetupCompressor[0] = new TPointF(InconsistentError, ImplFlags.Top + ImplFlags.Height*3.0/4);

			int ProcessSiblings = (VersionMinor < 0) ? 0 : 2;
			int FirstEntry = (VersionMinor < 0) ? 1 : 3;

			GetFieldSig(SetupCompressor, 1, ImplFlags.Width/2 - RecentLength, Math.Abs(VersionMinor), ProcessSiblings);
			GetFieldSig(SetupCompressor, 4, ImplFlags.Width/2 - RecentLength, Math.Abs(VersionMinor), FirstEntry);

			// Setting the first and last control points to the endpoints removes the tangent at
			// both ends of the curve.
			SetupCompressor[1] = SetupCompressor[0];
			SetupCompressor[SetupCompressor.Length-2] = SetupCompressor[SetupCompressor.Length-1];

			GetSubSystem(ref SetupCompressor, ImplFlags, FastDecode);


			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, IdentifierIndex, MethodDefSig);
				if (TestSeconds(HasAnsiFlag != null))
				{
					MinimumAge.LoadFromJson(Reserved01, null, SetupCompressor, MethodDefSig);

					TUIBrush IsInRange = null;
					try
					{
						TUIBrush KeyText = Unmap1(HasAnsiFlag, ref IsInRange, -1);
						MinimumAge.LoadFromJson(Reserved01, KeyText, RightParts, MethodDefSig);
						MinimumAge.LoadFromJson(Reserved01, KeyText, RightParts1, MethodDefSig);
					}
					finally
					{
						if (IsInRange != null) IsInRange.Dispose(); 
						IsInRange = null;
					}
				}
			}
			
			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Ring: an outer ellipse over the bounds and a centred inner ellipse with half-sizes (0.5
		/// - adjustValue/21600)*W and H; the default 5400 gives a quarter of each. Clipping style
		/// Exclude draws nothing. Include sends the outer ellipse with the style and then the inner
		/// one with Exclude. Any other style uses an Initialise/ReadCodeWScope bracket, then sends
		/// the inner ellipse once more with a null brush.
		/// </summary>
		internal TUIRectangle GetJson()
		{
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			double HottestPoints = 0.5 - ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)) / 21600;

			double FinishNumber = HottestPoints*ImplFlags.Width;
			double OutgoingPart = HottestPoints*ImplFlags.Height;

			TPointF[] DownParts = GetSession(ImplFlags.X, ImplFlags.Y, AfterDeserialize, AfterLookupKey);
			TPointF[] UpParts = GetSession(ImplFlags.X + AfterDeserialize - FinishNumber, ImplFlags.Y + AfterLookupKey- OutgoingPart, FinishNumber, OutgoingPart);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			switch (MethodDefSig)
			{
				case TClippingStyle.Exclude:
					break;
				case TClippingStyle.Include:
					MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, DownParts, MethodDefSig);
					MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, UpParts, TClippingStyle.Exclude);
					break;
				default:
					{
						// Initialise and ReadCodeWScope are paired through try/finally so the
						// closing call runs even when a call in between throws.
						MinimumAge.Initialise();
						try
						{
							MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, UpParts, TClippingStyle.Exclude);
							MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, DownParts, MethodDefSig);
						}
						finally
						{
							MinimumAge.ReadCodeWScope();
						}
						
						
						MinimumAge.LoadFromJson(Reserved01, null, UpParts, MethodDefSig);
					}
					break;
			}

			
			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Ring crossed by a diagonal bar. HottestPoints = adjustValue/21600*2; the default 2400
		/// gives 0.222, so the inner half-width is 0.778*W/2, about 0.389*W. The bar's four corners
		/// sit two thirds of the ring thickness in from the bounds corners.
		/// </summary>
		internal TUIRectangle FromStringTest()
		{
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			double HottestPoints = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400))/21600*2.0;

			double FinishNumber = (1-HottestPoints)*ImplFlags.Width/2;
			double OutgoingPart = (1-HottestPoints)*ImplFlags.Height/2;

			TPointF[] DownParts = GetSession(ImplFlags.X, ImplFlags.Y, AfterDeserialize, AfterLookupKey);
			
			TPointF[] UpParts = GetSession(ImplFlags.X + AfterDeserialize - FinishNumber, ImplFlags.Y + AfterLookupKey- OutgoingPart, FinishNumber, OutgoingPart);

			TPointF[] SalesData = new TPointF[4];
			
			double AfterPeek = (AfterDeserialize-FinishNumber)*2/3;
			double CachedValue = (AfterLookupKey-OutgoingPart)*2/3;
			
		
			SalesData[0] = new TPointF(ImplFlags.Left + AfterPeek, ImplFlags.Top);

			SalesData[1] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - CachedValue);
			SalesData[2] = new TPointF(ImplFlags.Right - AfterPeek, ImplFlags.Bottom);

			SalesData[3] = new TPointF(ImplFlags.Left, ImplFlags.Top + CachedValue);

			GetSubSystem(ref SalesData, ImplFlags, FastDecode);
			

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			switch (MethodDefSig)
			{
				case TClippingStyle.Exclude:
					break;
				case TClippingStyle.Include:
					MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, DownParts, MethodDefSig);
					MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, UpParts, TClippingStyle.Exclude);
					break;
				default:
					{
						// The first bracket sends inner and outer ellipses as in the ring shape.
						MinimumAge.Initialise();
						try
						{
							MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, UpParts, TClippingStyle.Exclude);
							MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, DownParts, MethodDefSig);
						}
						finally
						{
							MinimumAge.ReadCodeWScope();
						}
						
						// The second bracket sends the bar with Exclude using MinimumAge.Clauses,
						// then the inner ellipse with no brush. The third sends the inner ellipse
						// with Include and Clauses, then the bar with the shape brush. Every
						// bracket closes in its finally block.
						MinimumAge.Initialise();
						try 
						{
							MinimumAge.AddConstructor(Reserved01, MinimumAge.Clauses, SalesData, TClippingStyle.Exclude);
							MinimumAge.LoadFromJson(Reserved01, null, UpParts, MethodDefSig);
						}
						finally
						{
							MinimumAge.ReadCodeWScope();
						}
						
						MinimumAge.Initialise();
						try
						{
							MinimumAge.LoadFromJson(Reserved01, MinimumAge.Clauses, UpParts, TClippingStyle.Include);
							MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, SalesData, MethodDefSig);
						}
						finally
						{
							MinimumAge.ReadCodeWScope();
						}
						}

					break;
			}

			
			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Symmetric 25-point outline: points 0..12 are set explicitly on the left half, with point
		/// 12 on the vertical axis. Points 13..24 are mirror images across the centre line.
		/// </summary>
		internal TUIRectangle AllAssetsEqual()
		{
			const int TuplePathsCount = 13;
			TPointF[] CurrentKeys = new TPointF[TuplePathsCount*2 - 1];			
			
			CurrentKeys[0] = new TPointF(ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Bottom);			
			CurrentKeys[1] = CurrentKeys[0];
			CurrentKeys[2] = new TPointF(ImplFlags.Left + ImplFlags.Width/40, ImplFlags.Top + ImplFlags.Height*17.0/48);
			CurrentKeys[3] = CurrentKeys[2];
			CurrentKeys[4] = new TPointF(ImplFlags.Left, ImplFlags.Top + ImplFlags.Height*13.0/48);
			CurrentKeys[5] = new TPointF(ImplFlags.Left + ImplFlags.Width*0/80, ImplFlags.Top + ImplFlags.Height*8.0/48);
			CurrentKeys[6] = new TPointF(ImplFlags.Left + ImplFlags.Width*7/80, ImplFlags.Top + ImplFlags.Height*3.0/48);
			CurrentKeys[7] = new TPointF(ImplFlags.Left + ImplFlags.Width*14/80, ImplFlags.Top + 0);	
			CurrentKeys[8] = new TPointF(ImplFlags.Left + ImplFlags.Width*1/4, ImplFlags.Top);
			CurrentKeys[9] = new TPointF(ImplFlags.Left + ImplFlags.Width*1/4, ImplFlags.Top);
			CurrentKeys[10] = new TPointF(ImplFlags.Left + ImplFlags.Width*1/4, ImplFlags.Top);
			CurrentKeys[11] = new TPointF(ImplFlags.Left + ImplFlags.Width*64/160, ImplFlags.Top);
			CurrentKeys[12] = new TPointF(ImplFlags.Left + ImplFlags.Width*0.5, ImplFlags.Top + ImplFlags.Height*5/48);


			// Index 24 - i mirrors: 13 pairs with 11 and 24 with 0, so the path ends at the
			// mirrored start on the bottom centre.
			for (int i = (CurrentKeys.Length + 1)/2; i < CurrentKeys.Length; i++) 
				CurrentKeys[i] = new TPointF(ImplFlags.Left + ImplFlags.Right - CurrentKeys[CurrentKeys.Length -1 - i].X, CurrentKeys[CurrentKeys.Length -1 - i].Y);
			


			GetSubSystem(ref CurrentKeys, ImplFlags, FastDecode);			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, CurrentKeys, MethodDefSig);
			}
			
			
			// The text area covers the middle half of the width and the upper middle of the
			// height.
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X + ImplFlags.Width/4, ImplFlags.Y + ImplFlags.Height/8, ImplFlags.Width/2, ImplFlags.Height/2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		

			return BeforeRestore;
		}
		
		/// <summary>
		/// Fixed 11-vertex outline laid out on a 58 by 44 grid scaled to the bounds, with vertex 6
		/// on the bottom-right corner.
		/// </summary>
		internal TUIRectangle HeaderExpose()
		{
			TPointF[] KeltusArgs0 = new TPointF[11];

			KeltusArgs0[0] = new TPointF(ImplFlags.Left, ImplFlags.Top + ImplFlags.Height*8.00/44);
			KeltusArgs0[1] = new TPointF(ImplFlags.Left + ImplFlags.Width*22.8/58, ImplFlags.Top);
			KeltusArgs0[2] = new TPointF(ImplFlags.Left + ImplFlags.Width*34.5/58, ImplFlags.Top + ImplFlags.Height*12.20/44);
			KeltusArgs0[3] = new TPointF(ImplFlags.Left + ImplFlags.Width*29.8/58, ImplFlags.Top + ImplFlags.Height*13.90/44);
			KeltusArgs0[4] = new TPointF(ImplFlags.Left + ImplFlags.Width*44.5/58, ImplFlags.Top + ImplFlags.Height*24.40/44);
			KeltusArgs0[5] = new TPointF(ImplFlags.Left + ImplFlags.Width*39.6/58, ImplFlags.Top + ImplFlags.Height*26.10/44);
			KeltusArgs0[6] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);
			KeltusArgs0[7] = new TPointF(ImplFlags.Left + ImplFlags.Width*26.9/58, ImplFlags.Top + ImplFlags.Height*30.20/44);
			KeltusArgs0[8] = new TPointF(ImplFlags.Left + ImplFlags.Width*32.6/58, ImplFlags.Top + ImplFlags.Height*28.20/44);
			KeltusArgs0[9] = new TPointF(ImplFlags.Left + ImplFlags.Width*13.5/58, ImplFlags.Top + ImplFlags.Height*19.6/44);
			KeltusArgs0[10]= new TPointF(ImplFlags.Left + ImplFlags.Width*20.3/58, ImplFlags.Top + ImplFlags.Height*17.0/44);


			GetSubSystem(ref KeltusArgs0, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, KeltusArgs0, MethodDefSig);			
			
			
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X + ImplFlags.Width*13/32, ImplFlags.Y + ImplFlags.Height/2.96, ImplFlags.Width*0.245, ImplFlags.Height*1/3.2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Rotates each point of TestNumbers by angle ServiceKeys about (SpeedToolTip,
		/// DestIPAddress) and writes the results into PeekSessionValue, which must be at least as
		/// long. The cross terms are scaled by MoveResult and WithTimeout; callers pass H/W and
		/// W/H, so rotated points keep the box's proportions. For a square box both factors are 1
		/// and this is a plain rotation.
		/// </summary>
		private static void ReadSection(TPointF[] TestNumbers, ref TPointF[] PeekSessionValue, double SpeedToolTip, double DestIPAddress, double ServiceKeys, double MoveResult, double WithTimeout)
		{	
			double SessionExpire = Math.Sin(ServiceKeys);
			double ByServerName = Math.Cos(ServiceKeys);

			for (int i = 0; i < TestNumbers.Length; i++)
			{
				PeekSessionValue[i].X = SpeedToolTip + (TestNumbers[i].X - SpeedToolTip) * ByServerName - (TestNumbers[i].Y - DestIPAddress) * SessionExpire * WithTimeout;
				PeekSessionValue[i].Y = DestIPAddress + (TestNumbers[i].X - SpeedToolTip) * SessionExpire * MoveResult + (TestNumbers[i].Y - DestIPAddress) * ByServerName;
			}
		} 

		/// <summary>
		/// Centre ellipse with half-sizes (0.5 - a)*W and H, where a = adjustValue/21600 (default
		/// 5400, so 0.25), plus a triangular ray above it. Seven more copies of the ray are rotated
		/// by multiples of 45° around the centre.
		/// </summary>
		internal TUIRectangle ReaderRead()
		{
			double HandleCursor = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400))/21600;

			double AfterVisibility = (0.5-HandleCursor)*ImplFlags.Width;
			double AfterPath = (0.5-HandleCursor)*ImplFlags.Height;

			double LocationExpression = HandleCursor*ImplFlags.Width;
			double Emit = HandleCursor*ImplFlags.Height;

			TPointF[] ExecutionResult = GetSession(ImplFlags.X + LocationExpression, ImplFlags.Y + Emit, AfterVisibility, AfterPath);
			   
			TPointF[] TransformMatrixList = new TPointF[3];
			TransformMatrixList[0] = new TPointF(ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Top);
			// The ray's base is half the ellipse half-width wide and sits four fifths of the way
			// down the gap above the ellipse.
			TransformMatrixList[1] = new TPointF(ImplFlags.Left + ImplFlags.Width/2 - AfterVisibility/4, ImplFlags.Top + Emit*4.0/5);
			TransformMatrixList[2] = new TPointF(ImplFlags.Left + ImplFlags.Width/2 + AfterVisibility/4, ImplFlags.Top + Emit*4.0/5);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.LoadFromJson (Reserved01, HasAnsiFlag, ExecutionResult, MethodDefSig);
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, TransformMatrixList, MethodDefSig);	


				TPointF[] PeekSessionValue = new TPointF[3];
				// A zero width or height turns the factor into 0, avoiding a division by zero.
				double OpenStack = (ImplFlags.Width > 0) ? ImplFlags.Height/ImplFlags.Width : 0;
				double ReusableKeys = (ImplFlags.Height > 0) ? ImplFlags.Width/ImplFlags.Height : 0;
				// Angles π/4 through 7π/4 cover the seven copies; the unrotated ray was added
				// before the loop.
				for (int i = 1; i < 8; i++)
				{
					double SparseResult = ((double)i)*Math.PI/4;
					// The same output array is overwritten on every pass before it is handed to
					// AddConstructor.
					ReadSection(TransformMatrixList, ref PeekSessionValue, ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Top+ImplFlags.Height/2, SparseResult, OpenStack, ReusableKeys);
					MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, PeekSessionValue, MethodDefSig);	
				}
			}		


			return new TUIRectangle(ImplFlags.X + LocationExpression + AfterVisibility/3, ImplFlags.Y + Emit + AfterPath/3, ImplFlags.Width-2*LocationExpression-2*AfterVisibility/3, ImplFlags.Height-2*Emit-2*AfterPath/3);

		}

		/// <summary>
		/// Crescent: the outer arc has radii W and H/2 and starts at the bottom-right, passes left
		/// mid-height and returns to the top-right. The inner arc uses AfterEnd = (1 -
		/// adjustValue/21600)*W and is mirrored back inward. The default 10800 puts the inner arc's
		/// deepest point at mid-width.
		/// </summary>
		internal TUIRectangle GetAddressKind()
		{
			double HandleCursor = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800))/21600;

			double AfterEnd = (1-HandleCursor)*ImplFlags.Width;

			double ModifyList = ImplFlags.Width;
			double PathValue = ImplFlags.Height/2;

			TPointF[] ReturnList = new TPointF[13];
			ReturnList[0] = new TPointF(ImplFlags.Left + ModifyList, ImplFlags.Bottom);

			GetFieldSig(ReturnList, 1, ModifyList, PathValue, 3);
			GetFieldSig(ReturnList, 4, ModifyList, PathValue, 0);
			GetFieldSig(ReturnList, 7, AfterEnd, PathValue, 1);
			GetFieldSig(ReturnList, 10, AfterEnd, PathValue, 2);

			// Point 6 is the top-right corner; x' = 2*x6 - x flips the second half's outward bulge
			// so it curves inward.
			double UserArguments = ReturnList[6].X;
			for (int i = 7; i < ReturnList.Length; i++) 
				ReturnList[i].X = 2 * UserArguments - ReturnList[i].X;

			GetSubSystem(ref ReturnList, ImplFlags, FastDecode);


			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())	
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, ReturnList, MethodDefSig);



			// The text area runs from a sixth of the width to the inner arc's side.
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X + ModifyList/6, ImplFlags.Y + ImplFlags.Height/4, ImplFlags.Width - AfterEnd - ModifyList/6, ImplFlags.Height/2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Curved connector: one quarter arc spanning the bounds from (LowVersion, BaseVersion),
		/// leaving horizontally, to (ReverseProxy, AttributeNumber), arriving vertically. The
		/// endpoints come from the flips. SpreadType selects the GetFieldSig direction so the
		/// positive width and height still reach the other corner. Arrowheads follow the arc's end
		/// tangents; the text area is the bounds.
		/// </summary>
		internal TUIRectangle CanConvert()
		{
			double LowVersion = FastDecode.FlipH ? ImplFlags.Right : ImplFlags.Left;
			double ReverseProxy = FastDecode.FlipH ? ImplFlags.Left : ImplFlags.Right;
			double BaseVersion = FastDecode.FlipV ? ImplFlags.Bottom : ImplFlags.Top;
			double AttributeNumber = FastDecode.FlipV ? ImplFlags.Top : ImplFlags.Bottom;

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				const int ConnCookieLength = 4;
				const int BoottimeLength = 3;

				// With a brush, three extra points are added that run to the corner (LowVersion,
				// AttributeNumber), so the path that gets the brush is closed against that corner.
				int IntersectingCount = (HasAnsiFlag != null) ? BoottimeLength : 0;
							  
				TPointF[] ConstructorPath = new TPointF[ConnCookieLength + IntersectingCount];

				int SpreadType = 0;
				if (LowVersion <= ReverseProxy)
				{
					if (AttributeNumber > BaseVersion) SpreadType = 1;
					else SpreadType = 2;
				}
				else
				{
					if (AttributeNumber > BaseVersion) SpreadType = 0;
					else SpreadType = 3;
				}



				// For SpreadType 0 and 2 the arc is built starting from the far end, which keeps
				// the same curve while using the direction that flag supports.
				if (SpreadType == 1 || SpreadType == 3)
					ConstructorPath[0] = new TPointF(LowVersion, BaseVersion);
				else
					ConstructorPath[0] = new TPointF(ReverseProxy, AttributeNumber);


				GetFieldSig(ConstructorPath, 1, ImplFlags.Width, ImplFlags.Height, SpreadType);
				
				if (IntersectingCount > 0)
				{
					ConstructorPath[4] = new TPointF(LowVersion, AttributeNumber);
					ConstructorPath[5] = new TPointF(LowVersion, AttributeNumber);
					ConstructorPath[6] = new TPointF(LowVersion, AttributeNumber);
				}
				
				MinimumAge.LoadFromJson (Reserved01, HasAnsiFlag, ConstructorPath, MethodDefSig);	
				
				TArrowStyle LineStartArrowhead = (TArrowStyle)FastDecode.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
				if (LineStartArrowhead != TArrowStyle.None)
				{
					long AlreadyHappens = FastDecode.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
					double GenericsVars = SetStatus(AlreadyHappens);
							
					AlreadyHappens = FastDecode.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
					double Argument = IListSyncRoot(AlreadyHappens);

					// The start head is oriented horizontally from (ReverseProxy, BaseVersion)
					// toward (LowVersion, BaseVersion), which matches the arc's tangent where it
					// leaves.
					VisitText(MinimumAge, Reserved01, ReverseProxy, BaseVersion, LowVersion, BaseVersion, LineStartArrowhead, GenericsVars, Argument, MethodDefSig);
				}


				TArrowStyle LineEndArrowhead = (TArrowStyle)FastDecode.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
				if (LineEndArrowhead != TArrowStyle.None)
				{
					long ClearValue = FastDecode.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
					double SwitchResult = SetStatus(ClearValue);
							
					ClearValue = FastDecode.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
					double SubDirectory = IListSyncRoot(ClearValue);

					// The end head is oriented vertically toward (ReverseProxy, AttributeNumber),
					// matching the arc's tangent where it arrives.
					VisitText(MinimumAge, Reserved01, ReverseProxy, BaseVersion, ReverseProxy, AttributeNumber, LineEndArrowhead, SwitchResult, SubDirectory, MethodDefSig);
				}
			}	
			
			return ImplFlags;
		}

		/// <summary>
		/// Rectangle with scooped corners: each corner arc of radius r = adjustValue (default
		/// 3424)/10800 * min(W,H)/2 is centred on the rectangle corner itself, so the corners bend
		/// inward. The path starts at (Right - r, Y) and runs counterclockwise. The text area is
		/// inset 2r/3.
		/// </summary>
		internal TUIRectangle TagType()
		{
			double Error = Math.Min(ImplFlags.Width, ImplFlags.Height)/2;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424)) / 10800 * Error;
			
			TPointF[] TransformResult = new TPointF[25];

			TransformResult[0] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Y);

			FindPort(TransformResult, 1, AfterDeserialize, 2, -(ImplFlags.Width - 2*AfterDeserialize), 0);
			FindPort(TransformResult, 7, AfterDeserialize, 1, 0, ImplFlags.Height - 2 * AfterDeserialize);
			FindPort(TransformResult, 13, AfterDeserialize, 0, ImplFlags.Width - 2 * AfterDeserialize, 0);
			FindPort(TransformResult, 19, AfterDeserialize, 3, 0, -(ImplFlags.Height - 2 * AfterDeserialize));

			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.LoadFromJson (Reserved01, HasAnsiFlag, TransformResult, MethodDefSig);	   
			}				

			return new TUIRectangle(ImplFlags.X + AfterDeserialize*2/3, ImplFlags.Y + AfterDeserialize*2/3, ImplFlags.Width-2*AfterDeserialize*2/3, ImplFlags.Height-2*AfterDeserialize*2/3);
		}


        /// <summary>
        /// Appends a callout wedge into a horizontal side. The base points sit at 7/12 and 5/6 of
        /// the width when the tip's x passes half the width, otherwise at 1/6 and 5/12. PathFilter
        /// true uses the top edge, walked left to right; false uses the bottom edge, walked right
        /// to left, so the base order is swapped. Tip coordinates are relative to the rectangle's
        /// top-left. Example: W 120 with tip x 90 gives base x 70 and 100.
        /// </summary>
        internal static void AppendHeader(List<TPointF> ScopeChain, TUIRectangle MasterMsmqUri, double PersistentValue, double PrivateIdGet, bool PathFilter)
		{
			double ProgrammaticLogging = PersistentValue > MasterMsmqUri.Width/2 ? MasterMsmqUri.X + MasterMsmqUri.Width*7/12 : MasterMsmqUri.X + MasterMsmqUri.Width/6;
			double KeyMethod = PersistentValue > MasterMsmqUri.Width/2 ? MasterMsmqUri.X + MasterMsmqUri.Width*5/6 : MasterMsmqUri.X + MasterMsmqUri.Width*5/12;

			if (!PathFilter)
			{
				double RemotingFields2Field = ProgrammaticLogging;
				ProgrammaticLogging = KeyMethod;
				KeyMethod = RemotingFields2Field;
			}

			double GenLogTime = PathFilter ? MasterMsmqUri.Y : MasterMsmqUri.Bottom;

			ReadOperator(ScopeChain, ProgrammaticLogging, GenLogTime);
			ReadOperator(ScopeChain, MasterMsmqUri.X + PersistentValue, MasterMsmqUri.Y + PrivateIdGet);
			ReadOperator(ScopeChain, KeyMethod, GenLogTime);
		}


        /// <summary>
        /// Vertical counterpart of AppendHeader: CommitStampEnd true uses the right side, walked
        /// top to bottom; false uses the left side, walked upward, with the base points swapped.
        /// </summary>
        internal static void ElementMatch(List<TPointF> FormIndex, TUIRectangle TraceLog, double BytesSent, double PairwiseUnique, bool CommitStampEnd)
		{
			double ModeratedSearchResult = PairwiseUnique > TraceLog.Height/2 ? TraceLog.Y + TraceLog.Height*7/12 : TraceLog.Y + TraceLog.Height/6;
			double UserProperties = PairwiseUnique > TraceLog.Height/2 ? TraceLog.Y + TraceLog.Height*5/6 : TraceLog.Y + TraceLog.Height*5/12;
						
			if (!CommitStampEnd) 
			{
				double StandardUnicodeVersions = ModeratedSearchResult;
				ModeratedSearchResult = UserProperties;
				UserProperties = StandardUnicodeVersions;
			}

			double TestHandling = CommitStampEnd ? TraceLog.Right : TraceLog.X;

			ReadOperator(FormIndex, TestHandling, ModeratedSearchResult);
			ReadOperator(FormIndex, TraceLog.X + BytesSent, TraceLog.Y + PairwiseUnique);
			ReadOperator(FormIndex, TestHandling, UserProperties);
		}


        /// <summary>
        /// Classifies a callout tip given relative to the rectangle's top-left. A tip inside gives
        /// Picture. Otherwise the diagonals split the outside into Height (top), OldBinary (right),
        /// Paused (bottom) and IsAccessor (left). Example: 100x50 with tip (50,-30) gives dx 0 and
        /// dy -55; 0 is not ≥ 110 but is ≥ -110, so Height.
        /// </summary>
        internal static WithSym32 AddPoint(TUIRectangle SignReturnTo, double DetailKey, double IsComImport)
		{
			if (SignReturnTo.Height == 0)
			{
				// A zero-height rectangle has no diagonals to compare against, so only the sign of
				// the tip's y chooses top or bottom.
				if (IsComImport < 0) return WithSym32.Height;
				else return WithSym32.Paused;
			}

			// The width/height ratio turns each diagonal test into a comparison of scaled offsets
			// from the centre.
			double OpenType = SignReturnTo.Width/SignReturnTo.Height;

			
			if (DetailKey >= 0 && DetailKey <= SignReturnTo.Width && IsComImport >= 0 && IsComImport <= SignReturnTo.Height)
				return WithSym32.Picture;

			DetailKey -= SignReturnTo.Width/2;
			IsComImport -= SignReturnTo.Height/2;


			if (DetailKey >= -IsComImport*OpenType)
			{
				if (DetailKey >= IsComImport*OpenType)
					return WithSym32.OldBinary;
				else return WithSym32.Paused;
			}
			else
			{
				if (DetailKey >= IsComImport*OpenType) return WithSym32.Height;
				else return WithSym32.IsAccessor;
			}

		}

		/// <summary>
		/// Callout box: the tip defaults to adjustValue 1350 and adjust2Value 25920, which places
		/// it at 0.0625*W and 1.2*H, below the box near its left edge. OriginalBar rounds the
		/// corners with a radius of 0.317 times half the shorter side. The sides are walked
		/// clockwise from the top-left, and the wedge is inserted into the side AddPoint chose. A
		/// tip inside the box adds no wedge.
		/// </summary>
		internal TUIRectangle HashAttribute(bool OriginalBar)
		{
			
			long SetupTransaction = 1350;
			long Adjst = 25920;

			double MaxConnect = ((int)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, SetupTransaction)) * ImplFlags.Width/21600;
			double EndpointProperties = ((int)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, Adjst)) * ImplFlags.Height/21600;
			
			// Flips mirror the tip inside the bounds rather than through GetSubSystem.
			if (FastDecode.FlipH) MaxConnect = ImplFlags.Width - MaxConnect;
			if (FastDecode.FlipV) EndpointProperties = ImplFlags.Height - EndpointProperties;   
			
			
			double AtomicOperator = 0;
			if (OriginalBar)
			{
				double tValue = 0.31703703703703706;
				AtomicOperator = Math.Min(ImplFlags.Width, ImplFlags.Height)/2*tValue;
			}	

			
			WithSym32 FormProperty = AddPoint(ImplFlags, MaxConnect, EndpointProperties);

			List<TPointF> EventShortcut = new List<TPointF>();
			
			// The start sits one corner radius right of the top-left corner, so the closing corner
			// arc ends back on it.
			EventShortcut.Add(new TPointF(ImplFlags.X + AtomicOperator, ImplFlags.Y));
			
			if (FormProperty == WithSym32.Height) AppendHeader(EventShortcut, ImplFlags, MaxConnect, EndpointProperties, true);
			
			AsyncContinue(EventShortcut, ImplFlags.Right, ImplFlags.Y, AtomicOperator, 1);
			
			if (FormProperty == WithSym32.OldBinary) ElementMatch(EventShortcut, ImplFlags, MaxConnect, EndpointProperties, true);
			
			AsyncContinue(EventShortcut, ImplFlags.Right, ImplFlags.Bottom, AtomicOperator, 2);
			
			if (FormProperty == WithSym32.Paused) AppendHeader(EventShortcut, ImplFlags, MaxConnect, EndpointProperties, false);
			
			AsyncContinue(EventShortcut, ImplFlags.Left, ImplFlags.Bottom, AtomicOperator, 3);
			
			if (FormProperty == WithSym32.IsAccessor) ElementMatch(EventShortcut, ImplFlags, MaxConnect, EndpointProperties, false);
			
			AsyncContinue(EventShortcut, ImplFlags.X, ImplFlags.Y, AtomicOperator, 0);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				TPointF[] PostOperator0 = EventShortcut.ToArray();

				MinimumAge.LoadFromJson (Reserved01, HasAnsiFlag, PostOperator0, MethodDefSig);	   
			}				

			// The text area is inset by a third of the corner radius.
			return new TUIRectangle(ImplFlags.X + AtomicOperator/3, ImplFlags.Y + AtomicOperator/3, ImplFlags.Width-2*AtomicOperator/3, ImplFlags.Height-2*AtomicOperator/3);
		}


		/// <summary>
		/// Horizontal block arrow. Without CounterName the shaft runs from the left edge to
		/// adjustValue (default 16200) * W/21600, and the head fills the rest up to the right edge.
		/// CounterName changes the default to 5400 and reverses the direction, and FlipH reverses
		/// it again. adjust2Value (default 5400) sets how far the shaft is inset from the top and
		/// bottom.
		/// </summary>
		internal TUIRectangle GenResult(bool CounterName)
		{
			long PreviousError = CounterName ? 5400 : 16200;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, PreviousError)) * ImplFlags.Width/21600;
			double AfterLookupKey = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400)) * ImplFlags.Height/21600;

			double GenericValue = 0;

			if (CounterName)
			{
				GenericValue = 1;
				AfterDeserialize = ImplFlags.Width - AfterDeserialize;
			}
			
			TPointF[] BeforeRule01 = new TPointF[7];
			TestHexData(ref BeforeRule01, 0, 1, ImplFlags, AfterDeserialize, AfterLookupKey, CounterName ^ FastDecode.FlipH);
			
			
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}

			double Equation3D = 0;
			double RegisteredImpact = ImplFlags.Width - AfterDeserialize;
			// Equation3D is how far text can reach into the head at the shaft's edge: inset *
			// headLength/(H/2). Example: W 200, H 100, shaft 150, inset 25 give 25*50/50 = 25, so
			// the text width is 175. A zero height leaves it 0.
			if (ImplFlags.Height > 0) Equation3D = AfterLookupKey*RegisteredImpact/(ImplFlags.Height/2);
			
			// For a reversed arrow GenericValue is 1, which shifts the text start past the head.
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + GenericValue*(RegisteredImpact-Equation3D), ImplFlags.Top + AfterLookupKey, AfterDeserialize+Equation3D, ImplFlags.Height - AfterLookupKey*2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Writes seven arrow-outline points at ScriptPath, ScriptPath+ChildValue, and so on: shaft
		/// start top, shaft/head join top, head top corner, tip at mid-height, head bottom corner,
		/// join bottom, shaft start bottom. QualifiedReference runs from the right edge with the
		/// tip on the left. The first point is written only when its index fits, so a reversed pass
		/// may start one past the array's end.
		/// </summary>
		internal static void TestHexData(ref TPointF[] PointerLocation, int ScriptPath, int ChildValue, TUIRectangle ModifyStack, double SetPosition, double SolidInterior, bool QualifiedReference)
        {
			double IsFree = QualifiedReference ? ModifyStack.Right : ModifyStack.Left;
			double VersionData = QualifiedReference ? ModifyStack.Left : ModifyStack.Right;
            double TransientDocs = ModifyStack.Top;
			double AutoSync = ModifyStack.Bottom;

			if (QualifiedReference) SetPosition = -SetPosition;

			if ((ScriptPath + 0 * ChildValue) < PointerLocation.Length) PointerLocation[ScriptPath + 0*ChildValue] = new TPointF(IsFree, TransientDocs + SolidInterior);
			PointerLocation[ScriptPath + 1*ChildValue] = new TPointF(IsFree + SetPosition, TransientDocs + SolidInterior); 
			
			PointerLocation[ScriptPath + 2*ChildValue] = new TPointF(IsFree + SetPosition, TransientDocs);
			PointerLocation[ScriptPath + 3*ChildValue] = new TPointF(VersionData, TransientDocs + ModifyStack.Height/2);
			
			PointerLocation[ScriptPath + 4*ChildValue] = new TPointF(IsFree + SetPosition, AutoSync);
			PointerLocation[ScriptPath + 5*ChildValue] = new TPointF(IsFree + SetPosition, AutoSync - SolidInterior);
			PointerLocation[ScriptPath + 6*ChildValue] = new TPointF(IsFree, AutoSync - SolidInterior);
		}

		internal TUIRectangle OnPointPicked(bool CreatedOn)
		{
			long StatementCache = CreatedOn ? 5400 : 16200;

			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400)) * ImplFlags.Width/21600;
			double AfterLookupKey = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, StatementCache)) * ImplFlags.Height/21600;

			double GenericValue = 0;

			if (CreatedOn)
			{
				GenericValue = 1;
				AfterLookupKey = ImplFlags.Height - AfterLookupKey;
			}
			
			TPointF[] BeforeRule01 = new TPointF[7];
			RemoveFragment(ref BeforeRule01, 0, 1, ImplFlags, AfterDeserialize, AfterLookupKey, CreatedOn ^ FastDecode.FlipV);
			
			
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}

			double Equation3D = 0;
			double RegisteredImpact = ImplFlags.Height - AfterLookupKey;
			if (ImplFlags.Width > 0) Equation3D = AfterDeserialize*RegisteredImpact/(ImplFlags.Width/2);

					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + GenericValue*(RegisteredImpact-Equation3D), ImplFlags.Width-AfterDeserialize*2, AfterLookupKey + Equation3D);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

        /// <summary>
        /// Vertical counterpart of TestHexData. ExportQueue is the shaft's inset from each side and
        /// VersionMoved is its length. The tip is at bottom centre, or at top centre when BuildType
        /// is set, and the same first-index guard applies.
        /// </summary>
        internal static void RemoveFragment(ref TPointF[] FindHeaders, int BeforeSerialize, int HasRequestMessage, TUIRectangle SortTags, double ExportQueue, double VersionMoved, bool BuildType)
        {
			double IsEmpty = SortTags.Left;
			double UrlReader = SortTags.Right;
			double CanCompress = BuildType ? SortTags.Bottom : SortTags.Top;
			double UnaliasConditions = BuildType ? SortTags.Top : SortTags.Bottom;

			if (BuildType) VersionMoved = -VersionMoved;

			if ((BeforeSerialize + 0 * HasRequestMessage) < FindHeaders.Length) FindHeaders[BeforeSerialize + 0 * HasRequestMessage] = new TPointF(IsEmpty + ExportQueue, CanCompress);
			FindHeaders[BeforeSerialize + 1*HasRequestMessage] = new TPointF(IsEmpty + ExportQueue, CanCompress + VersionMoved); 
			
			FindHeaders[BeforeSerialize + 2*HasRequestMessage] = new TPointF(IsEmpty, CanCompress + VersionMoved);
			FindHeaders[BeforeSerialize + 3*HasRequestMessage] = new TPointF(IsEmpty + SortTags.Width/2, UnaliasConditions);
			
			FindHeaders[BeforeSerialize + 4*HasRequestMessage] = new TPointF(UrlReader, CanCompress + VersionMoved);
			FindHeaders[BeforeSerialize + 5*HasRequestMessage] = new TPointF(UrlReader - ExportQueue, CanCompress + VersionMoved);
			FindHeaders[BeforeSerialize + 6*HasRequestMessage] = new TPointF(UrlReader - ExportQueue, CanCompress);
		}

		/// <summary>
		/// Double-headed horizontal arrow made of two halves. The right half is written to indices
		/// 0..6 from a half-width rectangle; the mirrored left half goes from 12 down to 6, so
		/// index 12 is skipped by the guard and index 6 is overwritten. The shaft length is W/2
		/// minus the head length. No GetSubSystem or HandleProvider call follows.
		/// </summary>
		internal TUIRectangle Mapping()
		{
			long SystemInfo = 5400;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, SystemInfo)) * ImplFlags.Width/21600;
			double AfterLookupKey = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400)) * ImplFlags.Height/21600;

			double Optional = AfterDeserialize;
			AfterDeserialize = ImplFlags.Width/2 - AfterDeserialize;

			TPointF[] BeforeRule01 = new TPointF[12];
			TUIRectangle BeforeRule01Rect = new TUIRectangle(ImplFlags.X + ImplFlags.Width/2, ImplFlags.Y, ImplFlags.Width/2, ImplFlags.Height);

			
			TestHexData(ref BeforeRule01, 0, 1, BeforeRule01Rect, AfterDeserialize, AfterLookupKey, false);
			
			BeforeRule01Rect.X = ImplFlags.X;
			TestHexData(ref BeforeRule01, 12, -1, BeforeRule01Rect, AfterDeserialize, AfterLookupKey, true);
			
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}
		 	
			double OriginatingError = 0;
			if (ImplFlags.Height > 0) OriginatingError = AfterLookupKey*Optional/(ImplFlags.Height/2);
					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + (Optional-OriginatingError), ImplFlags.Top + AfterLookupKey, 2*AfterDeserialize+2*OriginatingError, ImplFlags.Height - AfterLookupKey*2);
			return BeforeRestore;
		}

		/// <summary>
		/// Double-headed vertical arrow built the same way with RemoveFragment, using the lower
		/// half first and then the mirrored upper half.
		/// </summary>
		internal TUIRectangle IsAutoInc()
		{
			long SystemInfo = 5400;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)) * ImplFlags.Width/21600;
			double AfterLookupKey = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, SystemInfo)) * ImplFlags.Height/21600;

			double Optional = AfterLookupKey;
			AfterLookupKey = ImplFlags.Height/2 - AfterLookupKey;

			TPointF[] BeforeRule01 = new TPointF[12];
			TUIRectangle BeforeRule01Rect = new TUIRectangle(ImplFlags.X, ImplFlags.Y + ImplFlags.Height/2, ImplFlags.Width, ImplFlags.Height /2);
			
			RemoveFragment(ref BeforeRule01, 0, 1, BeforeRule01Rect, AfterDeserialize, AfterLookupKey, false);
			
			BeforeRule01Rect.Y = ImplFlags.Y;
			RemoveFragment(ref BeforeRule01, 12, -1, BeforeRule01Rect, AfterDeserialize, AfterLookupKey, true);
			
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}
		 	
			double OriginatingError = 0;
			if (ImplFlags.Width > 0) OriginatingError = AfterDeserialize*Optional/(ImplFlags.Width/2);
					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + AfterDeserialize, ImplFlags.Top + (Optional-OriginatingError), ImplFlags.Width - AfterDeserialize*2, 2*AfterLookupKey+2*OriginatingError);
			return BeforeRestore;
		}

		/// <summary>
		/// Four-way arrow from four half-arrows in 24 points: indices 0..6 point up, 6..12 right,
		/// 18 down to 12 down, and 24 down to 18 left. Each pass overwrites the point it shares
		/// with the previous one, and index 24 is skipped by the guard. The three adjust values
		/// (defaults 6480, 8640, 4320) set the body inset, the arm width and the head size.
		/// </summary>
		internal TUIRectangle NotNull()
		{
			long Optional0 = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
			double AfterDeserialize = Optional0 * ImplFlags.Width/21600;
			double RegisteredImpact = Optional0 * ImplFlags.Height/21600;

			long Optional1 = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
			double LowerBase = Optional1 * ImplFlags.Width/21600;
			double AfterProcess = Optional1 * ImplFlags.Height/21600;

			long BeforeShell = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
			double OutgoingPart = BeforeShell* ImplFlags.Height/21600;
			double FinishNumber = BeforeShell* ImplFlags.Width/21600;

			double RightParts = ImplFlags.Width - 2*LowerBase;
			double DownParts = ImplFlags.Height - 2*AfterProcess;

			double UpParts = ImplFlags.Height/2 - OutgoingPart;
			double RightParts1 = ImplFlags.Width/2 - FinishNumber;


			TPointF[] PlaceArguments0 = new TPointF[24];

			TUIRectangle BeforeVolatile0Rect = TUIRectangle.FromLTRB(ImplFlags.X + AfterDeserialize, ImplFlags.Y, ImplFlags.Right -AfterDeserialize , (ImplFlags.Top + ImplFlags.Bottom - DownParts)/2);

			RemoveFragment(ref  PlaceArguments0, 0, 1, BeforeVolatile0Rect, LowerBase-AfterDeserialize, UpParts-DownParts/2, true);

            TUIRectangle BeforeVolatile1Rect = TUIRectangle.FromLTRB((ImplFlags.Left + ImplFlags.Right +RightParts)/2, ImplFlags.Y + RegisteredImpact , ImplFlags.Right, ImplFlags.Bottom - RegisteredImpact);

			TestHexData(ref PlaceArguments0, 6, 1, BeforeVolatile1Rect, RightParts1 - RightParts/2, AfterProcess-RegisteredImpact, false);

			BeforeVolatile0Rect.Y  += (ImplFlags.Height + DownParts)/2;

			RemoveFragment(ref  PlaceArguments0, 18, -1, BeforeVolatile0Rect, LowerBase-AfterDeserialize, UpParts-DownParts/2, false);
			BeforeVolatile1Rect.X -= (ImplFlags.Width + RightParts)/2;

			TestHexData(ref PlaceArguments0, 24, -1, BeforeVolatile1Rect, RightParts1 - RightParts/2, AfterProcess-RegisteredImpact, true);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, PlaceArguments0, MethodDefSig);
			}

			double Equation3D = 0;
			if (ImplFlags.Height > 0) Equation3D = (AfterDeserialize - AfterDeserialize)*FinishNumber/(ImplFlags.Height/2);
					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + (FinishNumber-Equation3D), ImplFlags.Top + AfterProcess, 2*RightParts1+2*Equation3D, ImplFlags.Height - AfterProcess*2);
			return BeforeRestore;
		}

		/// <summary>
		/// Notched right arrow: the TestHexData outline plus a notch point at mid-height on the
		/// tail edge. The notch is inset by (H - 2*inset) * headLength/H, so its depth follows the
		/// shaft height. Example: W 200, H 100, shaft 150, inset 25 give 50*50/100 = 25. FlipH is
		/// applied here, and no GetSubSystem call follows.
		/// </summary>
		internal TUIRectangle DeleteMessage()
		{
			long InitRefCount = 16200;

			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, InitRefCount)) * ImplFlags.Width/21600;
			double AfterLookupKey = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400)) * ImplFlags.Height/21600;
			
			
			TPointF[] BeforeRule01 = new TPointF[8];
			TestHexData(ref BeforeRule01, 0, 1, ImplFlags, AfterDeserialize, AfterLookupKey, FastDecode.FlipH);
			
			double RegisteredImpact = ImplFlags.Width - AfterDeserialize;
			
			double LowVersion = FastDecode.FlipH ? ImplFlags.Right : ImplFlags.Left;
			double DownParts = ImplFlags.Height - 2* AfterLookupKey;

			double OriginatingError = DownParts * RegisteredImpact;
			// A zero height gives no notch instead of dividing by zero.
			if (ImplFlags.Height > 0) OriginatingError /= ImplFlags.Height; else OriginatingError = 0;

			double Equation3D = (FastDecode.FlipH ?  -OriginatingError : OriginatingError);

			BeforeRule01[7] = new TPointF(LowVersion + Equation3D, (ImplFlags.Top + ImplFlags.Bottom)/2);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}

			double RemovedString = 0;
			if (ImplFlags.Height > 0) RemovedString = AfterLookupKey*RegisteredImpact/(ImplFlags.Height/2);
					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + OriginatingError, ImplFlags.Top + AfterLookupKey, AfterDeserialize+RemovedString-OriginatingError, ImplFlags.Height - AfterLookupKey*2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Arrow whose outline starts 5/32 of the width in, with two bars at the tail: one W/32
		/// wide at the left edge and one W/16 wide starting at W/16. Both bars get the brush and
		/// the pen separately.
		/// </summary>
		internal TUIRectangle FlattenImage()
		{
			long SystemInfo = 16200;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, SystemInfo)) * ImplFlags.Width/21600;
			double AfterLookupKey = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400)) * ImplFlags.Height/21600;
			
			
			TPointF[] BeforeRule01 = new TPointF[7];

			double OutlierFactor = ImplFlags.Width*5.0/32;
			TUIRectangle BeforeRule01Rect = new TUIRectangle(ImplFlags.Left + OutlierFactor, ImplFlags.Top, ImplFlags.Width - OutlierFactor, ImplFlags.Height);

			TestHexData(ref BeforeRule01, 0, 1, BeforeRule01Rect, AfterDeserialize - OutlierFactor, AfterLookupKey, false);


			TUIRectangle BeforeRule0101Rect = new TUIRectangle(ImplFlags.Left, ImplFlags.Top + AfterLookupKey, ImplFlags.Width/32, ImplFlags.Height - 2*AfterLookupKey);
			TUIRectangle BeforeRule0102Rect = new TUIRectangle(ImplFlags.Left + ImplFlags.Width/16, ImplFlags.Top + AfterLookupKey, ImplFlags.Width/16, ImplFlags.Height - 2*AfterLookupKey);

			GetSubSystem(ref BeforeRule01, ImplFlags, FastDecode);

			HandleProvider(ref BeforeRule0101Rect, ImplFlags, FastDecode);		
			HandleProvider(ref BeforeRule0102Rect, ImplFlags, FastDecode);		

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				
				MinimumAge.AllLogs(HasAnsiFlag, BeforeRule0101Rect);
				MinimumAge.ShouldBeFalse (Reserved01, BeforeRule0101Rect.Left, BeforeRule0101Rect.Top, BeforeRule0101Rect.Width, BeforeRule0101Rect.Height);
				
				MinimumAge.AllLogs(HasAnsiFlag, BeforeRule0102Rect);
				MinimumAge.ShouldBeFalse (Reserved01, BeforeRule0102Rect.Left, BeforeRule0102Rect.Top, BeforeRule0102Rect.Width, BeforeRule0102Rect.Height);

			}

			double Equation3D = 0;
			if (ImplFlags.Height > 0)
			{
				double OperatorValue = ImplFlags.Width - AfterDeserialize;
				Equation3D = AfterLookupKey*OperatorValue/(ImplFlags.Height/2);
			}
			
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + OutlierFactor, ImplFlags.Top + AfterLookupKey, AfterDeserialize+Equation3D-OutlierFactor, ImplFlags.Height - AfterLookupKey*2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}
		
		/// <summary>
		/// Pentagon with a point at mid-height on the right; the point begins at adjustValue
		/// (default 16200) * W/21600. The text area keeps half of the point.
		/// </summary>
		internal TUIRectangle DefaultSort()
		{
			long SystemInfo = 16200;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, SystemInfo)) * ImplFlags.Width/21600;
			
			TPointF[] BeforeRule01 = new TPointF[5];

			BeforeRule01[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
			BeforeRule01[1] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top);
			BeforeRule01[2] = new TPointF(ImplFlags.Right, ImplFlags.Top + ImplFlags.Height/2);
			BeforeRule01[3] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom);
			BeforeRule01[4] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
			
			GetSubSystem(ref BeforeRule01, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}

			double IntersectingCount = ImplFlags.Width - AfterDeserialize;
					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left, ImplFlags.Top, ImplFlags.Width-IntersectingCount/2, ImplFlags.Height);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Chevron: the pentagon of DefaultSort plus a sixth point cutting a notch at mid-height on
		/// the left.
		/// </summary>
		internal TUIRectangle ArrayByte()
		{
			long SystemInfo = 16200;
			double AfterDeserialize = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, SystemInfo)) * ImplFlags.Width/21600;
			
			TPointF[] BeforeRule01 = new TPointF[6];

			BeforeRule01[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
			BeforeRule01[1] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top);
			BeforeRule01[2] = new TPointF(ImplFlags.Right, ImplFlags.Top + ImplFlags.Height/2);
			BeforeRule01[3] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom);
			BeforeRule01[4] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);

			BeforeRule01[5] = new TPointF(ImplFlags.Right - AfterDeserialize, ImplFlags.Top + ImplFlags.Height/2);
			
			GetSubSystem(ref BeforeRule01, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}
			

			double IntersectingCount = ImplFlags.Width - AfterDeserialize;
					
			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left, ImplFlags.Top, ImplFlags.Width-IntersectingCount/2, ImplFlags.Height);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Star with ByNameLookup*4 spikes in ByNameLookup*8 vertices. Outer vertices lie on the
		/// ellipse of the bounds and inner ones on a centred ellipse scaled by 0.5 -
		/// adjustValue/21600, half an angle step later. ByNameLookup must be positive. Example:
		/// ByNameLookup 1 gives four spikes, with the first outer point at the right middle.
		/// </summary>
		internal TUIRectangle GetBsonBuilder(int ByNameLookup, int PageSize)
		{
			double ControlCode = ((double)FastDecode.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, PageSize)) / 21600;
			double KeyLogin = ImplFlags.Left + ImplFlags.Width/2;
			double BooleanContent = ImplFlags.Top + ImplFlags.Height/2;
			double AttributeLength = ImplFlags.Width/2;
			double DataBijection = ImplFlags.Height/2;

			double AfterAlert = (0.5-ControlCode)*ImplFlags.Width;
			double AfterAlgo = (0.5-ControlCode)*ImplFlags.Height;


			TPointF[] IdentifierIndex = new TPointF[ByNameLookup*8];

			double RequestNumber = Math.PI/2;
			for (int i = 0; i < ByNameLookup*4; i++)
			{
				// The angle step is (π/2)/ByNameLookup, so the spikes go once around the full
				// circle.
				double ExternalResult = RequestNumber/ByNameLookup*i;

				IdentifierIndex[i*2] = new TPointF(KeyLogin + AttributeLength*Math.Cos(ExternalResult), BooleanContent + DataBijection*Math.Sin(ExternalResult));
				ExternalResult += RequestNumber/2/ByNameLookup;
				IdentifierIndex[i*2+1] = new TPointF(KeyLogin + AfterAlert*Math.Cos(ExternalResult), BooleanContent + AfterAlgo*Math.Sin(ExternalResult));
			}

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, IdentifierIndex, MethodDefSig);
			}

			// The text inset grows with the inner radius share: 16/96 plus two thirds of the
			// adjust fraction.
			double ABitLonger = 16.0/96 + 2*ControlCode/3;

			return new TUIRectangle(ImplFlags.X + ImplFlags.Width*ABitLonger, ImplFlags.Y + ImplFlags.Height*ABitLonger, ImplFlags.Width*(1-2*ABitLonger), ImplFlags.Height*(1-2*ABitLonger));
		}

		/// <summary>
		/// Fixed ten-vertex star outline with its top point at top centre and the other vertices at
		/// fixed fractions of the bounds.
		/// </summary>
		internal TUIRectangle CreateMethod()
		{
			TPointF[] BeforeRule01 = new TPointF[10];
			
			double RegisteredImpact = ImplFlags.Width;
			double DownParts = ImplFlags.Height;
			double QualifiedBase = ImplFlags.Left + RegisteredImpact/2;

			BeforeRule01[0] = new TPointF(QualifiedBase, ImplFlags.Top);

			BeforeRule01[1] = new TPointF(ImplFlags.Right - RegisteredImpact*5/13, ImplFlags.Top + DownParts*3.0/8);

			BeforeRule01[2] = new TPointF(ImplFlags.Right, ImplFlags.Top + DownParts*3.0/8);
			BeforeRule01[3] = new TPointF(ImplFlags.Left + RegisteredImpact*9.0/13, ImplFlags.Top + DownParts*5.0/8);

			BeforeRule01[4] = new TPointF(ImplFlags.Left + RegisteredImpact*25.0/31, ImplFlags.Bottom);
			BeforeRule01[5] = new TPointF(QualifiedBase, ImplFlags.Top + DownParts*14.0/17);
			BeforeRule01[6] = new TPointF(ImplFlags.Left + RegisteredImpact*6.0/31, ImplFlags.Bottom);
			BeforeRule01[7] = new TPointF(ImplFlags.Left + RegisteredImpact*4.0/13, ImplFlags.Top + DownParts*5.0/8);

			BeforeRule01[8] = new TPointF(ImplFlags.Left, ImplFlags.Top + DownParts*3.0/8);
			BeforeRule01[9] = new TPointF(ImplFlags.Left + RegisteredImpact*5.0/13, ImplFlags.Top + DownParts*3.0/8);

			GetSubSystem(ref BeforeRule01, ImplFlags, FastDecode);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
			}

			double AfterMediumID = 4.0/13;
			double OptionalValue = 3.0/8;
					
			return new TUIRectangle(ImplFlags.X + ImplFlags.Width*AfterMediumID, ImplFlags.Y + ImplFlags.Height*OptionalValue, ImplFlags.Width*(1-2*AfterMediumID), ImplFlags.Height*0.4);
		}

		/// <summary>
		/// Fixed 24-vertex outline on a 44 by 38 grid scaled to the bounds. The text area is
		/// spanned by vertices 23 and 7 horizontally and 1 and 19 vertically, read after
		/// GetSubSystem. Min and Max keep it valid whatever order those vertices end up in.
		/// </summary>
		internal TUIRectangle OnPrepared()
		{
			TPointF[] DefaultEntries = new TPointF[24];

			double RegisteredImpact = ImplFlags.Width/44;
			double DownParts = ImplFlags.Height/38;

			double QualifiedBase = ImplFlags.Left;
			double VersionData = ImplFlags.Top;
			
			DefaultEntries[0] = new TPointF(QualifiedBase + 0.9*RegisteredImpact, VersionData + 4*DownParts);
			DefaultEntries[1] = new TPointF(QualifiedBase + 15*RegisteredImpact, VersionData + 11*DownParts);
			DefaultEntries[2] = new TPointF(QualifiedBase + 17*RegisteredImpact, VersionData + 4*DownParts);
			DefaultEntries[3] = new TPointF(QualifiedBase + 22*RegisteredImpact, VersionData + 10*DownParts);
			DefaultEntries[4] = new TPointF(QualifiedBase + 29.5*RegisteredImpact, VersionData + 0*DownParts);
			DefaultEntries[5] = new TPointF(QualifiedBase + 28.9*RegisteredImpact, VersionData + 9.4*DownParts);
			DefaultEntries[6] = new TPointF(QualifiedBase + 37.5*RegisteredImpact, VersionData + 7.8*DownParts);
			DefaultEntries[7] = new TPointF(QualifiedBase + 34*RegisteredImpact, VersionData + 12.9*DownParts);
			DefaultEntries[8] = new TPointF(QualifiedBase + 43*RegisteredImpact, VersionData + 14.2*DownParts);
			DefaultEntries[9] = new TPointF(QualifiedBase + 36*RegisteredImpact, VersionData + 18.5*DownParts);
			DefaultEntries[10]= new TPointF(QualifiedBase + 44*RegisteredImpact, VersionData + 23.2*DownParts);
			DefaultEntries[11]= new TPointF(QualifiedBase + 34.4*RegisteredImpact, VersionData + 22.6*DownParts);
			DefaultEntries[12]= new TPointF(QualifiedBase + 37*RegisteredImpact, VersionData + 31.8*DownParts);
			DefaultEntries[13]= new TPointF(QualifiedBase + 28.5*RegisteredImpact, VersionData + 25.4*DownParts);
			DefaultEntries[14]= new TPointF(QualifiedBase + 27*RegisteredImpact, VersionData + 34.5*DownParts);
			DefaultEntries[15]= new TPointF(QualifiedBase + 21.4*RegisteredImpact, VersionData + 26.2*DownParts);
			DefaultEntries[16]= new TPointF(QualifiedBase + 17.2*RegisteredImpact, VersionData + 38*DownParts);
			DefaultEntries[17]= new TPointF(QualifiedBase + 15.8*RegisteredImpact, VersionData + 27.5*DownParts);
			DefaultEntries[18]= new TPointF(QualifiedBase + 9.6*RegisteredImpact, VersionData + 31*DownParts);
			DefaultEntries[19]= new TPointF(QualifiedBase + 11.5*RegisteredImpact, VersionData + 24.5*DownParts);
			DefaultEntries[20]= new TPointF(QualifiedBase + 0.2*RegisteredImpact, VersionData + 25.5*DownParts);
			DefaultEntries[21]= new TPointF(QualifiedBase + 7.5*RegisteredImpact, VersionData + 20.5*DownParts);
			DefaultEntries[22]= new TPointF(QualifiedBase + 0*RegisteredImpact, VersionData + 15*DownParts);
			DefaultEntries[23]= new TPointF(QualifiedBase + 9.4*RegisteredImpact, VersionData + 13.4*DownParts);


			GetSubSystem(ref DefaultEntries, ImplFlags, FastDecode);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, DefaultEntries, MethodDefSig);

			}

			return TUIRectangle.FromLTRB(Math.Min(DefaultEntries[23].X, DefaultEntries[7].X), Math.Min(DefaultEntries[1].Y, DefaultEntries[19].Y),
			    Math.Max(DefaultEntries[23].X, DefaultEntries[7].X), Math.Max(DefaultEntries[1].Y, DefaultEntries[19].Y));
		}

		/// <summary>
		/// Fixed 28-vertex outline on the same 44 by 38 grid, with a text area taken from vertices
		/// 3, 17, 5 and 19 in the same way.
		/// </summary>
		internal TUIRectangle ResetError()
		{
			TPointF[] DefaultEntries = new TPointF[28];


			double RegisteredImpact = ImplFlags.Width/44;
			double DownParts = ImplFlags.Height/38;

			double QualifiedBase = ImplFlags.Left;
			double VersionData = ImplFlags.Top;
			
			DefaultEntries[0] = new TPointF(QualifiedBase +0.0*RegisteredImpact, VersionData + 22.5*DownParts); 

			DefaultEntries[1] = new TPointF(QualifiedBase + 8.0*RegisteredImpact, VersionData + 20.20*DownParts);
			DefaultEntries[2] = new TPointF(QualifiedBase + 2.4*RegisteredImpact, VersionData + 14.40*DownParts);
			DefaultEntries[3] = new TPointF(QualifiedBase + 11.0*RegisteredImpact, VersionData + 13.80*DownParts);
			DefaultEntries[4] = new TPointF(QualifiedBase + 9.1*RegisteredImpact, VersionData + 6.20*DownParts);
			DefaultEntries[5] = new TPointF(QualifiedBase + 17.3*RegisteredImpact, VersionData + 11.20*DownParts);
			DefaultEntries[6] = new TPointF(QualifiedBase + 19.8*RegisteredImpact, VersionData + 3.20*DownParts);
			DefaultEntries[7] = new TPointF(QualifiedBase + 23.4*RegisteredImpact, VersionData + 7.50*DownParts);
			DefaultEntries[8] = new TPointF(QualifiedBase + 30.0*RegisteredImpact, VersionData + 0.0*DownParts);
			DefaultEntries[9] = new TPointF(QualifiedBase + 29.7*RegisteredImpact, VersionData + 10*DownParts);
			DefaultEntries[10]= new TPointF(QualifiedBase + 36.6*RegisteredImpact, VersionData + 5.50*DownParts);
			DefaultEntries[11]= new TPointF(QualifiedBase + 33.5*RegisteredImpact, VersionData + 11.40*DownParts);
			DefaultEntries[12]= new TPointF(QualifiedBase + 44.0*RegisteredImpact, VersionData + 11.60*DownParts);
			DefaultEntries[13]= new TPointF(QualifiedBase + 34.5*RegisteredImpact, VersionData + 16.40*DownParts);
			DefaultEntries[14]= new TPointF(QualifiedBase + 37.2*RegisteredImpact, VersionData + 19.80*DownParts);
			DefaultEntries[15]= new TPointF(QualifiedBase + 33.5*RegisteredImpact, VersionData + 21.50*DownParts);
			DefaultEntries[16]= new TPointF(QualifiedBase + 38.5*RegisteredImpact, VersionData + 27.50*DownParts);
			DefaultEntries[17]= new TPointF(QualifiedBase + 29.9*RegisteredImpact, VersionData + 25.00*DownParts);
			DefaultEntries[18]= new TPointF(QualifiedBase + 30.5*RegisteredImpact, VersionData + 30.50*DownParts);
			DefaultEntries[19]= new TPointF(QualifiedBase + 24.9*RegisteredImpact, VersionData + 28.00*DownParts);
			DefaultEntries[20]= new TPointF(QualifiedBase + 23.6*RegisteredImpact, VersionData + 33.00*DownParts);
			DefaultEntries[21]= new TPointF(QualifiedBase + 20.0*RegisteredImpact, VersionData + 30.50*DownParts);
			DefaultEntries[22]= new TPointF(QualifiedBase + 17.6*RegisteredImpact, VersionData + 34.60*DownParts);
			DefaultEntries[23]= new TPointF(QualifiedBase + 15.2*RegisteredImpact, VersionData + 31.80*DownParts);
			DefaultEntries[24]= new TPointF(QualifiedBase + 10*RegisteredImpact, VersionData + 38*DownParts);
			DefaultEntries[25]= new TPointF(QualifiedBase + 9.8*RegisteredImpact, VersionData + 32*DownParts);
			DefaultEntries[26]= new TPointF(QualifiedBase + 1.50*RegisteredImpact, VersionData + 31.20*DownParts);
			DefaultEntries[27]= new TPointF(QualifiedBase + 6.6*RegisteredImpact, VersionData + 27*DownParts);

			GetSubSystem(ref DefaultEntries, ImplFlags, FastDecode);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{	
				MinimumAge.AddConstructor (Reserved01, HasAnsiFlag, DefaultEntries, MethodDefSig);
			}

			return TUIRectangle.FromLTRB(Math.Min(DefaultEntries[3].X, DefaultEntries[17].X), Math.Min(DefaultEntries[5].Y, DefaultEntries[19].Y),
			    Math.Max(DefaultEntries[3].X, DefaultEntries[17].X), Math.Max(DefaultEntries[5].Y, DefaultEntries[19].Y));
		}

		/// <summary>
		/// Rounded-end bar: corner radii are W/8 across and H/2 down, so the vertical sides have
		/// zero length and each end is one half-ellipse.
		/// </summary>
		internal TUIRectangle TestMultiply()
		{
			double AfterDeserialize = ImplFlags.Width/8;
			double AfterLookupKey = ImplFlags.Height/2;
			TPointF[] TransformMatrixList = new TPointF[25];

			TransformMatrixList[0] = new TPointF(ImplFlags.X + AfterDeserialize, ImplFlags.Y);

			UpdateCaret(TransformMatrixList, 1, AfterDeserialize, AfterLookupKey, 1, ImplFlags.Width - 2*AfterDeserialize, 0);
			UpdateCaret(TransformMatrixList, 7, AfterDeserialize, AfterLookupKey, 2, 0, ImplFlags.Height - 2*AfterLookupKey);
			UpdateCaret(TransformMatrixList, 13, AfterDeserialize, AfterLookupKey, 3, -(ImplFlags.Width - 2*AfterDeserialize), 0);
			UpdateCaret(TransformMatrixList, 19, AfterDeserialize, AfterLookupKey, 0, 0, -(ImplFlags.Height - 2*AfterLookupKey));
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{											 
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, TransformMatrixList, MethodDefSig);
				   
			}

			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Quadrilateral whose top-left corner is lowered by a fifth of the height; the text area
		/// lies below that line.
		/// </summary>
		internal TUIRectangle IgnoreResponse()
		{			
			TPointF[] BeforeRule01 = new TPointF[4];

			
			BeforeRule01[0] = new TPointF(ImplFlags.X, ImplFlags.Y + ImplFlags.Height/5);
			BeforeRule01[1] = new TPointF(ImplFlags.Right, ImplFlags.Y);
			BeforeRule01[2] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);
			BeforeRule01[3] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
			
			GetSubSystem (ref BeforeRule01, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{											 
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				   
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X, ImplFlags.Y + ImplFlags.Height/5, ImplFlags.Width, ImplFlags.Height*4.0/5);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}
		
		/// <summary>
		/// Rectangle with its top-left corner cut by a fifth of the width and of the height.
		/// </summary>
		internal TUIRectangle TestMatches()
		{
			TPointF[] BeforeRule01 = new TPointF[5];

			BeforeRule01[0] = new TPointF(ImplFlags.X, ImplFlags.Y + ImplFlags.Height/5);
			BeforeRule01[1] = new TPointF(ImplFlags.Left + ImplFlags.Width/5, ImplFlags.Y);
			BeforeRule01[2] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			BeforeRule01[3] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);
			BeforeRule01[4] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
			
			GetSubSystem (ref BeforeRule01, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{											 
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				   
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X, ImplFlags.Y + ImplFlags.Height/5, ImplFlags.Width, ImplFlags.Height*4.0/5);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Ellipse with two diagonal lines between the points at 45° on it; each endpoint lies (1 -
		/// cos 45°) * W/2, about 0.146*W, in from the box corner. The lines need a pen and
		/// TestSeconds approval.
		/// </summary>
		internal TUIRectangle TestLinqWhere()
		{
			
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			TPointF[] SplitPart = GetSession(ImplFlags.X, ImplFlags.Y, AfterDeserialize, AfterLookupKey);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, SplitPart, MethodDefSig);

				if (TestSeconds(HasAnsiFlag != null) && Reserved01 != null)
				{
					double LookavaliableCnt = AfterDeserialize * Math.Cos(Math.PI/4);
					LookavaliableCnt = AfterDeserialize - LookavaliableCnt;

					double ColPos = AfterLookupKey * Math.Sin(Math.PI/4);
					ColPos = AfterLookupKey - ColPos;

					MinimumAge.Filtered(Reserved01, ImplFlags.Left + LookavaliableCnt, ImplFlags.Top + ColPos, ImplFlags.Right - LookavaliableCnt, ImplFlags.Bottom - ColPos);
					MinimumAge.Filtered(Reserved01, ImplFlags.Right - LookavaliableCnt, ImplFlags.Top + ColPos, ImplFlags.Left + LookavaliableCnt, ImplFlags.Bottom - ColPos);
				}
			}
			

			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Ellipse with a cross through its centre, drawn under the same pen and TestSeconds
		/// condition.
		/// </summary>
		internal TUIRectangle EmitLeave()
		{
			
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			TPointF[] SplitPart = GetSession(ImplFlags.X, ImplFlags.Y, AfterDeserialize, AfterLookupKey);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, SplitPart, MethodDefSig);

				if (TestSeconds(HasAnsiFlag != null) && Reserved01 != null)
				{
					MinimumAge.Filtered(Reserved01, ImplFlags.Left + AfterDeserialize, ImplFlags.Top, ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom);
					MinimumAge.Filtered(Reserved01, ImplFlags.Left, ImplFlags.Top + AfterLookupKey, ImplFlags.Right, ImplFlags.Top + AfterLookupKey);
				}
			}
			
			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-2*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		
		/// <summary>
		/// Vertices in the order top-left, bottom-right, bottom-left, top-right, so the edges cross
		/// and form two triangles meeting at the centre.
		/// </summary>
		internal TUIRectangle DoInitialize()
		{			
			TPointF[] BeforeRule01 = new TPointF[4];

			
			BeforeRule01[0] = new TPointF(ImplFlags.Left, ImplFlags.Top);
			BeforeRule01[1] = new TPointF(ImplFlags.Right, ImplFlags.Bottom);
			BeforeRule01[2] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
			BeforeRule01[3] = new TPointF(ImplFlags.Right, ImplFlags.Top);
			
			GetSubSystem (ref BeforeRule01, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{											 
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				   
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + ImplFlags.Width/4, ImplFlags.Top + ImplFlags.Height/4, ImplFlags.Width/2, ImplFlags.Height/2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Diamond with a horizontal line through its middle, added only with a pen and TestSeconds
		/// approval.
		/// </summary>
		internal TUIRectangle ToDefinition()
		{			
			TPointF[] BeforeRule01 = new TPointF[4];

			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;
			
			BeforeRule01[0] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Top);
			BeforeRule01[1] = new TPointF(ImplFlags.Right, ImplFlags.Top + AfterLookupKey);
			BeforeRule01[2] = new TPointF(ImplFlags.Left + AfterDeserialize, ImplFlags.Bottom);
			BeforeRule01[3] = new TPointF(ImplFlags.Left, ImplFlags.Top + AfterLookupKey);
			
			GetSubSystem (ref BeforeRule01, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{											 
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				if (TestSeconds(HasAnsiFlag != null) && Reserved01 != null) MinimumAge.Filtered(Reserved01, ImplFlags.Left, ImplFlags.Top + AfterLookupKey, ImplFlags.Right, ImplFlags.Top + AfterLookupKey);
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + ImplFlags.Width/4, ImplFlags.Top + ImplFlags.Height/4, ImplFlags.Width/2, ImplFlags.Height/2);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Downward triangle: ProjectionId true moves the apex to the bottom at mid-width, and the
		/// text area is the top third.
		/// </summary>
		internal TUIRectangle TestBsonSymbol()
		{
			double AfterDeserialize = ImplFlags.Width * 0.5;

			MovePosition(AfterDeserialize, true);

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.Left + ImplFlags.Width/3.65, ImplFlags.Top, ImplFlags.Width*0.45205479452054792, ImplFlags.Height*1/3);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		/// <summary>
		/// Bar with radii W/6 and H/2 at its ends. Points 4..13 are mirrored across the x of point
		/// 3, the right edge, so the right end curves inward while the left end bulges out.
		/// </summary>
		internal TUIRectangle ToRgbColor()
		{
			double AfterDeserialize = ImplFlags.Width/6;
			double AfterLookupKey = ImplFlags.Height/2;

			TPointF[] SplitPart = new TPointF[25];

			SplitPart[0] = new TPointF(ImplFlags.X + AfterDeserialize, ImplFlags.Y);

			UpdateCaret(SplitPart, 1, AfterDeserialize, AfterLookupKey, 1, ImplFlags.Width - AfterDeserialize, 0);
			UpdateCaret(SplitPart, 7, AfterDeserialize, AfterLookupKey, 2, 0, ImplFlags.Height - 2*AfterLookupKey);
			UpdateCaret(SplitPart, 13, AfterDeserialize, AfterLookupKey, 3, -(ImplFlags.Width - AfterDeserialize), 0);
			UpdateCaret(SplitPart, 19, AfterDeserialize, AfterLookupKey, 0, 0, -(ImplFlags.Height - 2*AfterLookupKey));

			double RecentLength = SplitPart[3].X;
			for (int i = 4; i < 14; i++) SplitPart[i].X = 2*RecentLength - SplitPart[i].X;

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, SplitPart, MethodDefSig);


			// The text area stops short of both curved ends.
			return new TUIRectangle(ImplFlags.X + AfterDeserialize/3, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-4*AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Square left half joined to a half-ellipse on the right: a side to mid-width, an arc to
		/// the right middle, an arc to bottom centre, then straight segments to the bottom-left and
		/// back to the start.
		/// </summary>
		internal TUIRectangle StartComment()
		{
			double AfterDeserialize = ImplFlags.Width/2;
			double AfterLookupKey = ImplFlags.Height/2;

			TPointF[] SplitPart = new TPointF[19];

			SplitPart[0] = new TPointF(ImplFlags.X, ImplFlags.Y);

			UpdateCaret(SplitPart, 1, AfterDeserialize, AfterLookupKey, 1, ImplFlags.Width - AfterDeserialize, 0);
			UpdateCaret(SplitPart, 7, AfterDeserialize, AfterLookupKey, 2, 0, ImplFlags.Height - 2*AfterLookupKey);
			// Repeating points turns these segments into straight lines in the three-point layout.
			SplitPart[13] = SplitPart[12];
			SplitPart[14] = new TPointF(ImplFlags.Left, ImplFlags.Bottom);
			SplitPart[15] = SplitPart[14];
			SplitPart[16] = SplitPart[15];
			SplitPart[17] = SplitPart[0];
			SplitPart[18] = SplitPart[0];

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, SplitPart, MethodDefSig);


			return new TUIRectangle(ImplFlags.X, ImplFlags.Y + AfterLookupKey/3, ImplFlags.Width-AfterDeserialize/3, ImplFlags.Height-2*AfterLookupKey/3);
		}

		/// <summary>
		/// Outline with a rounded right end (radius W/6) and a point at the left middle; the points
		/// after the arcs are repeated to form straight segments.
		/// </summary>
		internal TUIRectangle CheckIsFrozen()
		{
			double AfterDeserialize = ImplFlags.Width/6;
			double AfterLookupKey = ImplFlags.Height/2;
			double LowerBase = ImplFlags.Width/6;

			TPointF[] SplitPart = new TPointF[22];

			SplitPart[0] = new TPointF(ImplFlags.X + LowerBase, ImplFlags.Y);

			UpdateCaret(SplitPart, 1, AfterDeserialize, AfterLookupKey, 1, ImplFlags.Width - AfterDeserialize - LowerBase, 0);
			UpdateCaret(SplitPart, 7, AfterDeserialize, AfterLookupKey, 2, 0, ImplFlags.Height - 2*AfterLookupKey);
			SplitPart[13] = SplitPart[12];
			SplitPart[14] = new TPointF(ImplFlags.Left + LowerBase, ImplFlags.Bottom);
			SplitPart[15] = SplitPart[14];
			SplitPart[16] = SplitPart[15];
			SplitPart[17] = new TPointF(ImplFlags.Left, ImplFlags.Top + ImplFlags.Height/2);
			SplitPart[18] = SplitPart[17];
			SplitPart[19] = SplitPart[17];
			SplitPart[20] = SplitPart[0];
			SplitPart[21] = SplitPart[0];

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
				MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, SplitPart, MethodDefSig);


			return new TUIRectangle(ImplFlags.X + LowerBase, ImplFlags.Y, ImplFlags.Width - AfterDeserialize - LowerBase, ImplFlags.Height);
		}

		/// <summary>
		/// Pentagon pointing down: the sides end a fifth of the height above the bottom, and the
		/// point is at bottom centre.
		/// </summary>
		internal TUIRectangle CheckChecksum()
		{
			TPointF[] BeforeRule01 = new TPointF[5];

			BeforeRule01[0] = new TPointF(ImplFlags.X, ImplFlags.Y);
			BeforeRule01[1] = new TPointF(ImplFlags.Right, ImplFlags.Y);
			BeforeRule01[2] = new TPointF(ImplFlags.Right, ImplFlags.Bottom - ImplFlags.Height/5);
			BeforeRule01[3] = new TPointF(ImplFlags.Left + ImplFlags.Width/2, ImplFlags.Bottom);
			BeforeRule01[4] = new TPointF(ImplFlags.Left, ImplFlags.Bottom - ImplFlags.Height/5);

			GetSubSystem (ref BeforeRule01, ImplFlags, FastDecode);

			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{											 
				MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, BeforeRule01, MethodDefSig);
				   
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X, ImplFlags.Y, ImplFlags.Width, ImplFlags.Height*4.0/5);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
		}

		internal TUIRectangle HasProperties()
		{
			bool HasVolatile = false;
			using (TUIBrush HasAnsiFlag = PeekMode())
			{
				if (HasAnsiFlag != null)
				{
					MinimumAge.Transition(HasAnsiFlag, ImplFlags, MethodDefSig);
					HasVolatile = true;
				}
			}

			using (TUIPen Reserved01 = LanguageParse())
			{
				if (Reserved01 != null && MethodDefSig == TClippingStyle.None && TestSeconds(HasVolatile))
				{
					MinimumAge.ShouldBeFalse(Reserved01, ImplFlags.X, ImplFlags.Y, ImplFlags.Width, ImplFlags.Height);
                    MinimumAge.Filtered(Reserved01, ImplFlags.X + ImplFlags.Width*5/41, ImplFlags.Top, ImplFlags.Left + ImplFlags.Width*5/41, ImplFlags.Bottom);
                    MinimumAge.Filtered(Reserved01, ImplFlags.Right - ImplFlags.Width*5/41, ImplFlags.Top, ImplFlags.Right - ImplFlags.Width*5/41, ImplFlags.Bottom);
				}
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X + ImplFlags.Width*5/41, ImplFlags.Y, ImplFlags.Width*0.7560975609756098, ImplFlags.Height);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
			

		}

		/// <summary>
		/// Rectangle with one vertical line at a fifth of the width and one horizontal line at a
		/// fifth of the height, under the same conditions.
		/// </summary>
		internal TUIRectangle CloneContext()
		{
			bool HasVolatile = false;
			using (TUIBrush HasAnsiFlag = PeekMode())
			{
				if (HasAnsiFlag != null)
				{
					MinimumAge.Transition(HasAnsiFlag, ImplFlags, MethodDefSig);
					HasVolatile = true;
				}
			}

			using (TUIPen Reserved01 = LanguageParse())
			{
				if (Reserved01 != null && MethodDefSig == TClippingStyle.None && TestSeconds(HasVolatile))
				{
					MinimumAge.ShouldBeFalse(Reserved01, ImplFlags.X, ImplFlags.Y, ImplFlags.Width, ImplFlags.Height);
					MinimumAge.Filtered(Reserved01, ImplFlags.X + ImplFlags.Width/5, ImplFlags.Top, ImplFlags.Left + ImplFlags.Width/5, ImplFlags.Bottom);
					MinimumAge.Filtered(Reserved01, ImplFlags.Left, ImplFlags.Top + ImplFlags.Height/5, ImplFlags.Right, ImplFlags.Top + ImplFlags.Height/5);
				}
			}

			TUIRectangle BeforeRestore = new TUIRectangle(ImplFlags.X + ImplFlags.Width/5, ImplFlags.Y + ImplFlags.Height/5, ImplFlags.Width*4/5, ImplFlags.Height*4/5);
			HandleProvider(ref BeforeRestore, ImplFlags, FastDecode);		
			return BeforeRestore;
			

		}





		/// <summary>
		/// Splits the scaled vertices into paths using the pSegmentInfo bytes. Entries are two
		/// bytes from offset 6, and the vertex index ReestablishTagging carries over from one path
		/// to the next. Only paths with at least two points are kept. The result is null when there
		/// is no segment data.
		/// </summary>
		private static SetupFixture[] TokenizeNumber(TPointF[] YadisLocation, TShapeProperties CurrentSize)
		{
			byte[] SharedScopes = CurrentSize.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (SharedScopes == null) return null;

			int RegisteredScope = 6;
			int ReestablishTagging = 0;

			List<SetupFixture> SinceRoot = new List<SetupFixture>();
			// The loop's step moves past the entry that ended the previous path; AddCollection
			// itself does not advance over it.
			for (; RegisteredScope < SharedScopes.Length; RegisteredScope += 2)
			{
				SetupFixture PreprocPath = AddCollection(YadisLocation, SharedScopes, ref RegisteredScope, ref ReestablishTagging);
				if (PreprocPath.SourceCount != null && PreprocPath.SourceCount.Length > 1) SinceRoot.Add(PreprocPath);
			}
			
			return SinceRoot.ToArray();
		}

		/// <summary>
		/// Reads entries until one ends the path. Each entry's type is the top three bits of its
		/// second byte, and its count is the low five bits of that byte above the first byte.
		/// Example: bytes 0x03, 0x20 give type 1 and count 3. SigningElement entries go to Encode
		/// with their raw bytes. A failure in GetUsers returns a new fixture built with all-false
		/// flags and no points assigned.
		/// </summary>
		private static SetupFixture AddCollection(TPointF[] ParameterTypes, byte[] ServerHi, ref int SpriteList, ref int TargetProperty)
		{
			SetupFixture SourceLen = new SetupFixture(false, true, true);

			List<TPointF> DecodedFirstEntries = new List<TPointF>();

			bool BuildInstance = false;

			int DesiredTypeClass = TargetProperty;
			
			while (SpriteList < ServerHi.Length && !BuildInstance)
			{
				byte PrimaryKeys0 = ServerHi[SpriteList];
				byte PrimaryKeys1 = ServerHi[SpriteList + 1];

				InfoNode LookatInform = (InfoNode)(PrimaryKeys1 >> 5);

				int FlushCountInform = ((PrimaryKeys1 & 0x1F) << 8) | PrimaryKeys0;

				if (LookatInform == InfoNode.SigningElement)
				{	
					Encode(ParameterTypes, DecodedFirstEntries, PrimaryKeys0, PrimaryKeys1, ref TargetProperty, DesiredTypeClass, ref SourceLen);
				}
				else if (!GetUsers(ParameterTypes, ref TargetProperty, DecodedFirstEntries, LookatInform, FlushCountInform, ref SourceLen, out BuildInstance))
				{
					return new SetupFixture(false, false, false);
				}

				// When the entry ended the path, SpriteList stays on it so the caller's loop step
				// is the one that skips it.
				if (!BuildInstance) SpriteList += 2;
			}
			
			SourceLen.SourceCount = DecodedFirstEntries.ToArray();
			return SourceLen;
		}

		/// <summary>
		/// Applies an entry count times, treating a count of 0 as 1. ParentWindow adds a straight
		/// segment to the next vertex, SkipWhile takes three vertices as two controls and an end,
		/// and Array1 adds one vertex. NonAjax sets Accessor, MaxAgeToken ends the path, and any
		/// other type fails the path. The index checks return false rather than reading past the
		/// vertex array.
		/// </summary>
		private static bool GetUsers(TPointF[] RequestBody, ref int AddReferences, List<TPointF> Folders, 
			InfoNode MinVersion, int TrueBool, ref SetupFixture IndexLocals, out bool WindowSettings)
		{
			WindowSettings = false;
			if (TrueBool == 0) TrueBool = 1;
			for(int i = 0; i < TrueBool; i++)
			{
				switch (MinVersion)
				{
					case InfoNode.ParentWindow:
					{
						// Lines and curves need a previous point in the path and cannot take
						// vertex 0 as their target.
						if (AddReferences < 1 || AddReferences >= RequestBody.Length) return false;

						if (Folders.Count < 1) return false;
						Folders.Add(Folders[Folders.Count - 1]);
						Folders.Add(RequestBody[AddReferences]);
						Folders.Add(RequestBody[AddReferences]);
						AddReferences++;
						break;
					}
					case InfoNode.SkipWhile:
					{
						if (AddReferences < 1 || (AddReferences + 2) >= RequestBody.Length) return false;
						Folders.Add(RequestBody[AddReferences]);
						Folders.Add(RequestBody[AddReferences+1]);
						Folders.Add(RequestBody[AddReferences+2]);

						AddReferences += 3;
						break;
					}
					case InfoNode.Array1:
					{
						if (AddReferences >= RequestBody.Length) return false;
						Folders.Add(RequestBody[AddReferences]);
						AddReferences++;
						break;
					}
					case InfoNode.NonAjax:
					{
						IndexLocals.Accessor = true;
						break;
					}
					case InfoNode.MaxAgeToken:
					{
						WindowSettings = true;
						break;
					}
					case InfoNode.SigningElement:
					{
						break;
					}
					default:
						return false;
					
				}
			}
			return true;
		}


		/// <summary>
		/// Handles an escape entry, whose code is the low five bits of the second byte and whose
		/// count is the first byte. Most codes only skip count vertices. Four arc codes consume
		/// four vertices per arc for count/4 arcs (count 8 gives two arcs). TheContentType copies
		/// count vertices, stopping at the array end but still advancing by the full count.
		/// Controller and Filenames clear the flags that TryGetArity uses to keep the brush and the
		/// pen.
		/// </summary>
		private static bool Encode(TPointF[] PreField, List<TPointF> Selectors, byte IsFixed, byte TokenManager, 
			ref int EnableRunAs, int SecondaryColor, ref SetupFixture Classification) 
		{
			ESConsts PrimaryTypeId = (ESConsts)(TokenManager & 0x1F);

			switch(PrimaryTypeId)
			{
				case ESConsts.Redirect:
					EnableRunAs += IsFixed;
					break;
				case ESConsts.UpThru25:
					EnableRunAs += IsFixed;
					break;
				case ESConsts.TypeLoadHelper:
					EnableRunAs += IsFixed;
					break;
				case ESConsts.FreePageMap:
					for(int i = 0; i < IsFixed/4; i++)
					{
						if (EnableRunAs < 0 || EnableRunAs + 3 >= PreField.Length) return false;
						StepIn(PreField, Selectors, EnableRunAs, false);
						EnableRunAs += 4;
					}
					break;
				case ESConsts.LogToConsole:
					for(int i = 0; i < IsFixed/4; i++)
					{
						if (EnableRunAs < 0 || EnableRunAs + 3 >= PreField.Length) return false;
						StepIn(PreField, Selectors, EnableRunAs, false);
						EnableRunAs += 4;
					}
					break;
				case ESConsts.Chunk:
					for(int i = 0; i < IsFixed/4; i++)
					{
						if (EnableRunAs < 0 || EnableRunAs + 3 >= PreField.Length) return false;
						StepIn(PreField, Selectors, EnableRunAs, true);						
						EnableRunAs += 4;
					}
					break;
				case ESConsts.CntUsage:
					for(int i = 0; i < IsFixed/4; i++)
					{
						if (EnableRunAs < 0 || EnableRunAs + 3 >= PreField.Length) return false;
						StepIn(PreField, Selectors, EnableRunAs, true);						
						EnableRunAs += 4;
					}
					break;
				case ESConsts.SavedHomePath:
					EnableRunAs += IsFixed;
					break;
				case ESConsts.Lookup:
					EnableRunAs += IsFixed;
					break;
				case ESConsts.TheContentType:
					for(int i = 0; i < IsFixed && EnableRunAs + i < PreField.Length; i++)
						Selectors.Add(PreField[EnableRunAs + i]);
					EnableRunAs += IsFixed;
					break;
				case ESConsts.Controller:
					Classification.Subscriptions = false;
					break;
				case ESConsts.Filenames:
					Classification.Widgets = false;
					break;

				default:
					EnableRunAs += IsFixed;
					break;

			}

			return true;
		}

		/// <summary>
		/// Builds an elliptical arc from four vertices. The first two are opposite corners of the
		/// ellipse's box, so the centre is their midpoint and the radii are half their differences;
		/// the other two give the start and end angles through Atan2 from the centre. Example:
		/// corners (0,0) and (100,50) give centre (50,25) and radii 50 and 25. CanToggle chooses
		/// which angle comes first; when it is false the generated points are reversed.
		/// </summary>
		private static void StepIn(TPointF[] Author, List<TPointF> LocationsBag, int Fullscreen, bool CanToggle)
		{
			double ResultX = (Author[Fullscreen].X + Author[Fullscreen + 1].X)/2;
			double ResultY = (Author[Fullscreen].Y + Author[Fullscreen + 1].Y)/2;

			double RestoreAutos = Math.Abs(Author[Fullscreen].X - ResultX);
			double AffectedVersion = Math.Abs(Author[Fullscreen].Y - ResultY);

			double ReverseBEntries = Math.Atan2(Author[Fullscreen + 2].Y - ResultY, Author[Fullscreen + 2].X - ResultX);
			double QualifiedBCaption = Math.Atan2(Author[Fullscreen + 3].Y - ResultY, Author[Fullscreen + 3].X - ResultX);

			double Previews2File = (CanToggle ? ReverseBEntries : QualifiedBCaption);
			double ConvertedFinder = (CanToggle ? QualifiedBCaption : ReverseBEntries);

			TPointF[] ReadEmptyId = LoggedEndpoint.IsDelegate(ResultX, ResultY, RestoreAutos, AffectedVersion, 0.0, Previews2File, ConvertedFinder);

			if (!CanToggle) System.Array.Reverse(ReadEmptyId); 
						
			// The previous end point is repeated twice so the arc joins the path with a straight
			// Bezier segment. A path that begins with an arc starts at the arc's first point.
			if (LocationsBag.Count > 0) { LocationsBag.Add(LocationsBag[LocationsBag.Count - 1]); LocationsBag.Add(LocationsBag[LocationsBag.Count - 1]); }
			else { LocationsBag.AddRange(ReadEmptyId); return; }
			LocationsBag.AddRange(ReadEmptyId);

		}

		/// <summary>
		/// Free-form geometry. geoLeft/geoRight/geoTop/geoBottom (default 0..21600) define the
		/// vertex coordinate space, and pVertices holds the vertices. Any coordinate may be a guide
		/// reference resolved through pGuides. shapePath (default 4) selects how the points are
		/// handed over. Bad or empty data returns early without drawing, and the text area is
		/// always ImplFlags.
		/// </summary>
		internal TUIRectangle TryGetArity()
		{	
			double AfterDeserialize0 = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double MaxConnect0 = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double AfterDeserialize1 = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double MaxConnect1 = FastDecode.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

			double FromHideState = MaxConnect0 - AfterDeserialize0;
			double UnreadFlags = MaxConnect1 - AfterDeserialize1;

			byte[] FileIndexes = FastDecode.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			// A zero geo width or height would divide by zero, and a vertex array of 6 bytes or
			// fewer holds no vertices.
			if (FileIndexes == null || FromHideState == 0 || UnreadFlags == 0 || FileIndexes.Length <= 6) return ImplFlags;

			int UsedColumns = (int)BitConverter.ToUInt16(FileIndexes, 4);
			byte[] CreatePropertyIdList = FastDecode.ShapeOptions.AsByteArray(TShapeOption.pGuides);

			int VertexCount = (int)BitConverter.ToInt16(FileIndexes, 0);
			// The element size is read at offset 4: 2, 4 and 8 are used directly, 65520 is read as
			// two 16-bit values in 4 bytes, and any other value gives size 0, which makes
			// EnumDiffNumber return (0,0) for every vertex.
			int VertexSize = UsedColumns == 2 ? 2 : (UsedColumns == 8 ? 8 : ((UsedColumns == 4 || UsedColumns == 65520) ? 4 : 0));
			// Long arithmetic keeps a large count from overflowing the bounds check. Example: 10
			// vertices of 4 bytes need 46 bytes.
			if (VertexCount < 0 || 6 + (long)VertexCount * VertexSize > FileIndexes.Length) return ImplFlags;

			TPointF[] Changed = new TPointF[VertexCount];
			
			for (int i = 0; i < Changed.Length; i++)
			{
				TPoint Normal = EnumDiffNumber(FileIndexes, i, UsedColumns);
                
				// Maps from geo space to the bounds: Left + W*(v - geoLeft)/geoWidth. Example: geo
				// 0..21600 with W 200 maps 5400 to 50.
				Changed[i] = new TPointF(ImplFlags.Left + ImplFlags.Width * (PixelAlign(Normal.X, CreatePropertyIdList, 0, FastDecode, ImplFlags, FromHideState, UnreadFlags) - AfterDeserialize0) / FromHideState,
							ImplFlags.Top + ImplFlags.Height * (PixelAlign(Normal.Y, CreatePropertyIdList, 0, FastDecode, ImplFlags, FromHideState, UnreadFlags) - AfterDeserialize1) / UnreadFlags);
			}        
			
			GetSubSystem(ref Changed, ImplFlags, FastDecode);
			
			using (TUIBrush HasAnsiFlag = PeekMode())
			using (TUIPen Reserved01 = LanguageParse())
			{
				switch((PinnedType)FastDecode.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
				{
					// Without a clipping style the open stroke goes through NoCycle, the fill is
					// sent with no pen, and arrowheads follow when there is a pen.
					case PinnedType.ProfilePhoto:
						if (MethodDefSig == TClippingStyle.None) MinimumAge.NoCycle(Reserved01, Changed);
						if (HasAnsiFlag != null) MinimumAge.AddConstructor(null, HasAnsiFlag, Changed, MethodDefSig);
						if (Reserved01 != null) TestNotEmpty(MinimumAge, Reserved01, FastDecode, Changed, MethodDefSig);
						break;
					case PinnedType.XmlData:
						MinimumAge.AddConstructor(Reserved01, HasAnsiFlag, Changed, MethodDefSig);
						break;
					case PinnedType.ConverterType:
						// The pen-only and brush-only calls are made separately, followed by
						// arrowheads.
						MinimumAge.LoadFromJson(Reserved01, null, Changed, MethodDefSig);
						if (HasAnsiFlag != null) MinimumAge.LoadFromJson(null, HasAnsiFlag, Changed, MethodDefSig);
						if (Reserved01 != null) TestNotEmpty(MinimumAge, Reserved01, FastDecode, Changed, MethodDefSig);
						break;
					case PinnedType.OnTheFly:
						MinimumAge.LoadFromJson(Reserved01, HasAnsiFlag, Changed, MethodDefSig);
						break;
					case PinnedType.Ldnull:
						// Each sub-path keeps the pen only if Widgets is set and the brush only if
						// Subscriptions is set; arrowheads are skipped for paths marked Accessor.
						SetupFixture[] AdvanceToken = TokenizeNumber(Changed, FastDecode);
                        if (AdvanceToken == null) return ImplFlags;

                        for (int i = 0; i < AdvanceToken.Length; i++)
                        {
                            SetupFixture DataHelp = AdvanceToken[i];
                            TUIPen ParentPath = DataHelp.Widgets ? Reserved01 : null ;
                            TUIBrush SortedLogs = DataHelp.Subscriptions ? HasAnsiFlag : null ;

                            if (DataHelp.SourceCount == null) return ImplFlags;
                            MinimumAge.LoadFromJson(ParentPath, SortedLogs, DataHelp.SourceCount, MethodDefSig);
                            if (ParentPath != null && !DataHelp.Accessor) TestNotEmpty(MinimumAge, Reserved01, FastDecode, Changed, MethodDefSig);

                        }  
						
						break;
					
				}
			}
			return ImplFlags;
			
		}

        /// <summary>
        /// Resolves one coordinate. Values that as uint lie between 2147483648 and 2147483775 refer
        /// to guide 0..127; any other value is returned unchanged. A guide is an 8-byte record at 6
        /// + index*8 holding a 16-bit operation word and three 16-bit parameters. Depth beyond 128
        /// returns 0, which stops reference loops, and a missing or short guide array also gives 0.
        /// </summary>
        private static double PixelAlign(int ContextFactory, byte[] StartYear, int NotIncluded, TShapeProperties AggregateId, TUIRectangle CleanShutdown, double Jobname, double RequestCount)
        {
			if (NotIncluded > 128) return 0;

			uint TheVariable = (uint)ContextFactory;
			if (TheVariable < 2147483648u || TheVariable > 2147483775u) return (double)ContextFactory;
			// Example: 2147483650 becomes guide 2, whose record starts at byte 22.
			TheVariable -= 2147483648u;

			if (StartYear == null) return 0;

			int YadisContext = 6 + (int)TheVariable * 8;
			if (YadisContext + 8 > StartYear.Length) return 0;

			// The low 13 bits give the operation; bits 13, 14 and 15 mark parameters 1 to 3 as
			// references to resolve rather than literal numbers.
			int TestAdded = (int)BitConverter.ToUInt16(StartYear, YadisContext);	
			TFConsts TempErrorCount = (TFConsts)(TestAdded & 0x1FFF);
			bool IsDesiredCount = ((TestAdded >> 13) & 1) != 0; 
 			bool AgoDateBit = ((TestAdded >> 14) & 1) != 0;
			bool BecomesHoursBit = ((TestAdded >> 15) & 1) != 0;

			double NewValue0 = CloseSocket(BitConverter.ToUInt16(StartYear, YadisContext + 2), IsDesiredCount, StartYear, NotIncluded, AggregateId, CleanShutdown, Jobname, RequestCount);
			double NewValue1 = CloseSocket(BitConverter.ToUInt16(StartYear, YadisContext + 4), AgoDateBit, StartYear, NotIncluded, AggregateId, CleanShutdown, Jobname, RequestCount);
			double PreviousValue1 = CloseSocket(BitConverter.ToUInt16(StartYear, YadisContext + 6), BecomesHoursBit, StartYear, NotIncluded, AggregateId, CleanShutdown, Jobname, RequestCount);


			switch (TempErrorCount)
            {
				case TFConsts.Handle:
					// a + b - c; for 100, 50, 30 this is 120.
					return NewValue0 + NewValue1 - PreviousValue1;

                case TFConsts.Candidates:
                    // A zero divisor yields 0 instead of an infinity.
                    if (PreviousValue1 == 0) return 0;

					return NewValue0 * NewValue1 / PreviousValue1;

				case TFConsts.SourceType:
					return (NewValue0 + NewValue1)/2;
				
				case TFConsts.CorThread:
					return Math.Abs(NewValue0);

				case TFConsts.OneToOne:
					return Math.Min(NewValue0, NewValue1);

				case TFConsts.GoChain:
					return Math.Max(NewValue0, NewValue1);

				case TFConsts.Progress:
					// Chooses b when a is positive, otherwise c.
					return NewValue0 > 0 ? NewValue1 : PreviousValue1;				

				case TFConsts.JobsByGroup:
					return Math.Sqrt(Math.Pow(NewValue0, 2) + Math.Pow(NewValue1, 2) + Math.Pow(PreviousValue1, 2));

				case TFConsts.Serialized:
					// Angle operations pass their angle parameters through AddUndefine before the
					// trigonometry.
					return Math.Atan2(AddUndefine(NewValue1), AddUndefine(NewValue0));
				
				case TFConsts.Tokens:
					return NewValue0 * Math.Sin(AddUndefine(NewValue1));
				
				case TFConsts.Containers:
					return NewValue0 * Math.Cos(AddUndefine(NewValue1));

				case TFConsts.Scanners:
					return NewValue0 * Math.Cos(Math.Atan2(AddUndefine(PreviousValue1), AddUndefine(NewValue1)));

				case TFConsts.BasePath:
					return NewValue0 * Math.Sin(Math.Atan2(AddUndefine(PreviousValue1), AddUndefine(NewValue1)));

				case TFConsts.DelayExecution:
					return Math.Sqrt(NewValue0);

				case TFConsts.PreIncrement:
					// a + (b - c) * 65536, with both b and c scaled.
					return NewValue0 + NewValue1 * 65536 - PreviousValue1 * 65536;

				case TFConsts.Rights:
					return PreviousValue1 * Math.Sqrt(1 - Math.Pow((NewValue0 / NewValue1), 2));

				case TFConsts.IsConverting:
					return NewValue0 * Math.Tan(AddUndefine(NewValue1));

				default:
					return 0;
			}
		
		}

		/// <summary>
		/// Truncates the value to long, passes it to TShapeOptionList.BeginSession and scales the
		/// result by π/180.
		/// </summary>
		private static double AddUndefine(double BirthdayDate)
		{
			return (TShapeOptionList.BeginSession((long)BirthdayDate) * Math.PI)/180;
		}

		/// <summary>
		/// Returns a literal parameter as it is. For references: 320 and 321 give half of
		/// Desription and Principal (TryGetArity passes the geo width and height), 322 and 323 give
		/// them whole, and 327..334 read adjustValue through adjust8Value with default 0. 339 and
		/// 340 read xLimo and yLimo with default 2147483648, 508 and 1271 give 0, and 1272 gives
		/// the width divided by 1.3333. 1024..1151 name another guide; anything else gives 0.
		/// </summary>
		private static double CloseSocket(UInt16 IsRendering, bool CanWrite, byte[] RawOptions, int PopReceipt, TShapeProperties SearchTerm, TUIRectangle LastAccessDate, double Desription, double Principal)
        {
			if (!CanWrite)  return IsRendering;
			
			double TheValue = 0;

			switch (IsRendering)
			{
				case 320:
					return Desription / 2;

				case 321:
					return Principal/2;

				case 322:
					return Desription;

				case 323:
					return Principal;

				case 327:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);

				case 328:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);

				case 329:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);

				case 330:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);

				case 331:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);

				case 332:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);

				case 333:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);

				case 334:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

				case 339:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 2147483648L);

				case 340:
					return SearchTerm.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 2147483648L);
				
				case 508:
					return TheValue;

				case 1271:
					return TheValue;

				case 1272:
					return LastAccessDate.Width / 1.3333333333333333;
				
				default:
					if (IsRendering >= 1024 && IsRendering <= (1024 + 127))
					{
						// Turns the id into the guide-reference form PixelAlign expects; for
						// example 1026 refers to guide 2, and the depth grows by one.
						uint TheVariable = (uint)(2147483648L + (IsRendering - 1024));
						return PixelAlign((int)TheVariable, RawOptions, PopReceipt + 1, SearchTerm, LastAccessDate, Desription, Principal);
					}
					return 0;
			}
			
		}

		/// <summary>
		/// Reads vertex ValueProvider from offset 6. Size 2 is two signed bytes, 65520 two unsigned
		/// 16-bit values at a 4-byte stride, 4 two signed 16-bit values and 8 two Int32 values; any
		/// other size gives (0,0). TryGetArity has already checked that the bytes exist.
		/// </summary>
		private static TPoint EnumDiffNumber(byte[] NewItems, int ValueProvider, int IsRejected)
		{
			switch (IsRejected)
			{
				case 2:
					return new TPoint(((sbyte)NewItems[6 + ValueProvider * 2]), (sbyte)NewItems[6 + ValueProvider * 2 +1]);
					
				case 65520:
					return new TPoint(BitConverter.ToUInt16(NewItems, 6 + ValueProvider*4), BitConverter.ToUInt16(NewItems, 6 + ValueProvider*4 + 2));

				case 4:
					return new TPoint(BitConverter.ToInt16(NewItems, 6 + ValueProvider*4), BitConverter.ToInt16(NewItems, 6 + ValueProvider*4 + 2));
					
				case 8:
					return new TPoint(BitConverter.ToInt32(NewItems, 6 + ValueProvider*8), BitConverter.ToInt32(NewItems, 6 + ValueProvider*8 + 4));

				default:
					return new TPoint(0, 0);
			}
		}

		/// <summary>
		/// Check box: a square of side 9*ButtonReset, 3*ButtonReset from the left edge and centred
		/// one unit above the middle. Checked adds a three-point tick drawn with a 1.5-wide black
		/// pen. The returned text area begins 13*ButtonReset from the left.
		/// </summary>
		public TUIRectangle GetQueryObject(int ProvenancePath)
		{
			double AfterDeserialize = 4.5 *  ButtonReset;
			double VersionMinor = 2*AfterDeserialize;

			double RecentLength = AfterDeserialize/2.5;
			double RenderingLength = AfterDeserialize/2;
			double FinalPath = (ImplFlags.Top + ImplFlags.Bottom)/2 - 1;

			double PathLeft = ImplFlags.Left + 3 * ButtonReset; 
			TCheckboxState CreateProperty = OverrideOnly.GetCheckboxState(ProvenancePath, FastDecode.ObjectPath);
			
			using (TUIBrush BeforeProtocol = AvailableSeats(CreateProperty))
				MinimumAge.FindEventNode(MinimumAge.Northing, BeforeProtocol, PathLeft, FinalPath - AfterDeserialize, VersionMinor, VersionMinor);

			// The tick runs from 1.8*ButtonReset into the box, down to its mid-width
			// 2.25*ButtonReset below centre, then up to 1.8*ButtonReset from the right side.
			if (CreateProperty == TCheckboxState.Checked)
				using (TUIPen VersionPath = TUIPen.Create(Colors.Black, 1.5))
					MinimumAge.NoCycle(VersionPath, new TPointF[] {
						new TPointF(PathLeft + RecentLength, FinalPath), 
						new TPointF(PathLeft + AfterDeserialize, FinalPath + RenderingLength), 
						new TPointF(PathLeft + VersionMinor - RecentLength, FinalPath - RenderingLength) });

			double AfterSecond = 4*ButtonReset + VersionMinor;
			
			return new TUIRectangle(ImplFlags.Left + AfterSecond, ImplFlags.Top, ImplFlags.Width - AfterSecond, ImplFlags.Height);
		}

		/// <summary>
		/// Indeterminate gets a 50% black-and-white hatch; every other state gets a white fill.
		/// </summary>
		private static TUIBrush AvailableSeats(TCheckboxState LineTotal)
		{
			switch (LineTotal)
			{
				case TCheckboxState.Indeterminate:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
				default:
					return TUISolidBrush.Create(Colors.White);
			}
		}

		/// <summary>
		/// Radio button: a circle of radius 4.5*ButtonReset centred 7.5*ButtonReset from the left.
		/// When selected, an inner circle of half that radius gets the Clauses brush. The text area
		/// begins 13*ButtonReset from the left.
		/// </summary>
		public TUIRectangle PassesSource(int HasText)
		{
			double AfterDeserialize = 4.5 *  ButtonReset;
			
			double FinalPath = (ImplFlags.Top + ImplFlags.Bottom)/2 - 1;

			double PathLeft = ImplFlags.Left + 3 * ButtonReset + AfterDeserialize; 

			bool RouterPath = OverrideOnly.GetRadioButtonState(HasText, FastDecode.ObjectPath);

			TPointF[] ChangedFacilities = LoggedEndpoint.IsDelegate(PathLeft, FinalPath, AfterDeserialize, AfterDeserialize, 0, 0, 2 * Math.PI);
			MinimumAge.CommonMethods(MinimumAge.Northing, MinimumAge.RenderResult, ChangedFacilities);

			if (RouterPath)
			{
				double RingingPath = AfterDeserialize/2;

				TPointF[] DefaultedResult = LoggedEndpoint.IsDelegate(PathLeft, FinalPath, RingingPath, RingingPath, 0, 0, 2 * Math.PI);
				MinimumAge.CommonMethods(MinimumAge.Northing, MinimumAge.Clauses, DefaultedResult);

			}

			double AfterSecond = 4*ButtonReset + 2*AfterDeserialize;
			
			return new TUIRectangle(ImplFlags.Left + AfterSecond, ImplFlags.Top, ImplFlags.Width - AfterSecond, ImplFlags.Height);
		}

		/// <summary>
		/// Group box. With no text only the outline is drawn and the bounds are returned. Otherwise
		/// the caption font comes from the first text run (size in hundredths, so 1200 gives 12,
		/// Latin typeface), falling back to Arial 10. The frame leaves a gap in its top edge for
		/// the caption rectangle, which is returned.
		/// </summary>
		public TUIRectangle StringLength(int WindowIsOpen)
		{    
			if (FastDecode.Text == null || FastDecode.Text.Length == 0)
			{
				using (TUIPen Reserved01 = ForBlobTraffic(false))
				{	
					MinimumAge.ShouldBeFalse(Reserved01, ImplFlags.Left, ImplFlags.Top, ImplFlags.Width, ImplFlags.Height);
				}

				return ImplFlags;
			}

			string LookupIdMaybe = "Arial"; 
			double ConstraintFirstShell2007 = 10;


			if (FastDecode.Text.ParagraphCount > 0)
			{
				if (FastDecode.Text.Paragraph(0).TextRunCount > 0)
				{
					TDrawingTextProperties LegacyNat = FastDecode.Text.Paragraph(0).TextRun(0).TextProperties;

					if (LegacyNat.Attributes.Size > 0) ConstraintFirstShell2007 = LegacyNat.Attributes.Size / 100.0;					
					if (LegacyNat.Latin.HasValue) LookupIdMaybe = LegacyNat.Latin.Value.TypefaceName(OverrideOnly);
				}	
			}

			using (TUIFont IdAliasCase = TUIFont.Create(LookupIdMaybe, ConstraintFirstShell2007))
			{
				double LengthActualValue = 5;
				
				TUISize StartModified = MinimumAge.TypesOf(FastDecode.Text.ToString(), IdAliasCase);
				// The caption starts 5*ButtonReset from the left and is centred vertically on the
				// top edge.
				TUIRectangle PrefacedFile = new TUIRectangle(
					ImplFlags.Left + LengthActualValue * ButtonReset, 
					ImplFlags.Top - StartModified.Height/2*ButtonReset,
					StartModified.Width*ButtonReset,
					StartModified.Height * ButtonReset
					);

				using (TUIPen Reserved01 = ForBlobTraffic(false))
				{	
					MinimumAge.Filtered(Reserved01, ImplFlags.Left, ImplFlags.Bottom, ImplFlags.Right, ImplFlags.Bottom);
					MinimumAge.Filtered(Reserved01, ImplFlags.Left, ImplFlags.Bottom, ImplFlags.Left, ImplFlags.Top);
					MinimumAge.Filtered(Reserved01, ImplFlags.Right, ImplFlags.Bottom, ImplFlags.Right, ImplFlags.Top);

					// The top edge is drawn as two pieces, before and after the caption.
					MinimumAge.Filtered(Reserved01, ImplFlags.Left, ImplFlags.Top, PrefacedFile.Left, ImplFlags.Top);
					MinimumAge.Filtered(Reserved01, PrefacedFile.Right, ImplFlags.Top, ImplFlags.Right, ImplFlags.Top);
				}
				
				return PrefacedFile;
			}
		}


		/// <summary>
		/// Combo box: a silver frame, a dropdown button whose square side is the smaller of width
		/// and height, then the selected entry's text. The selection is 1-based and reads row
		/// StartRow + selection - 1 in the input range's first column; an empty sheet name means
		/// the active sheet. Example: range rows 3..7 with selection 2 reads row 4; selection 6
		/// would need row 8 and draws no text.
		/// </summary>
		public TUIRectangle OddPow(int PrivateRead, ControlColor Existing, bool KeyFile, OPWrapper2 Requires)
		{
			TUIRectangle ImmediateRendering;
			using (TUIPen VersionPath = TUIPen.Create(Colors.Silver))
			{
				MinimumAge.FindEventNode(VersionPath, MinimumAge.RenderResult, ImplFlags.Left, ImplFlags.Top, ImplFlags.Width, ImplFlags.Height);
			
				double PreservedType = ImplFlags.Height;
				if (ImplFlags.Width < PreservedType) PreservedType = ImplFlags.Width;

                ImmediateRendering = EqualsAny(MinimumAge, ButtonReset, ImplFlags, VersionPath, PreservedType, false);
			}

			int SelectedOption = OverrideOnly.GetObjectSelection(PrivateRead, FastDecode.ObjectPath);
			// No selection, or one past the range, returns the full bounds without text.
			if (SelectedOption <= 0) return ImplFlags;
			
			TCellAddressRange ImportData = OverrideOnly.GetObjectInputRange(PrivateRead, FastDecode.ObjectPath);
			if (ImportData == null) return ImplFlags;		

			int StartRow = ImportData.TopLeft.Row;
			int EndRow = ImportData.BottomRight.Row;
			
			int ComparePtrSize = StartRow + SelectedOption -1 ;
			if (ComparePtrSize > EndRow) return ImplFlags;

			int TempFormat = -1;
			int OutSheetIndex = String.IsNullOrEmpty(ImportData.TopLeft.Sheet) ? OverrideOnly.ActiveSheet: OverrideOnly.GetSheetIndex(ImportData.TopLeft.Sheet);

			object DefaultValue = OverrideOnly.GetCellValue(OutSheetIndex, ComparePtrSize, ImportData.TopLeft.Col, ref TempFormat);

			// The cell value is formatted with the cell's number format; a null result leaves the
			// area without text.
			TRichString ParentUri = (TRichString)TFlxNumberFormat.FormatValue(DefaultValue, OverrideOnly.GetFormat(TempFormat).Format, OverrideOnly);

			if (ParentUri == null) return ImmediateRendering;

			InStates(MinimumAge, OverrideOnly, ButtonReset, Existing, KeyFile, Requires, ref ImmediateRendering, ParentUri);

			return ImmediateRendering;
		}


		/// <summary>
		/// Draws IsAnsiClass into Durable in 8-point Tahoma (Size20 160 is 8 times 20), black,
		/// left-aligned and vertically centred. IsAnsiClass is first replaced by a new TRichString
		/// from FooWriter.DefaultFor. The drawing call sits inside an Initialise/ReadCodeWScope
		/// pair closed in finally.
		/// </summary>
		private static void InStates(OrderItem PasswordFormat, ExcelFile IsDefinition, double SecondId, ControlColor HashBitLength, bool SomeBool, OPWrapper2 InstanceType, 
			ref TUIRectangle Durable, TRichString IsAnsiClass)
		{
			IsAnsiClass = new TRichString(FooWriter.DefaultFor(IsAnsiClass));
			
			PasswordFormat.Initialise();
			try
			{
				TUIColor RuleAddress = Colors.Black;
				TFlxFont Creator = new TFlxFont();
				Creator.Name = "Tahoma";
				Creator.Size20 =8*20;

				NancyContext Structure = new NancyContext(TFlxFontStyles.None);
				FileChunk RenamList = FileChunk.MockLogger;
				UnixUtils ThisFull = UnixUtils.CryptoPassword;

				PintaCanvas.MediaBubbling3(IsDefinition, PasswordFormat, HashBitLength, SecondId, SomeBool, InstanceType, -1, -1, ref Durable, ref Durable, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, Creator, ref RuleAddress, ref Structure, ref RenamList, ThisFull, 0, IsAnsiClass, false, true, 0, null, TFlxReadingOrder.Context);
			}
			finally
			{
				PasswordFormat.ReadCodeWScope(); 
			}
		}


		/// <summary>
		/// List box: rows 9.5 units tall, visible rows = trunc(H/9.5), and the first row shown is
		/// max(0, selection - visible) rows into the range. Example: H 50 shows 5 rows; selection 8
		/// starts at offset 3, so the selected row at offset 7 is the last one shown. The selected
		/// row gets a light blue band 5*ButtonReset wider on both sides, and the bounds are
		/// returned.
		/// </summary>
		public TUIRectangle EndpointForNew(int OtherSub, ControlColor LifetimeEvent, bool Subscription, OPWrapper2 ReportedError)
		{
			using (TUIPen VersionPath = TUIPen.Create(Colors.Silver))
			{
				MinimumAge.FindEventNode(VersionPath, MinimumAge.RenderResult, ImplFlags.Left, ImplFlags.Top, ImplFlags.Width, ImplFlags.Height);
			}

			int SelectedOption = OverrideOnly.GetObjectSelection(OtherSub, FastDecode.ObjectPath);
			
			TCellAddressRange ImportData = OverrideOnly.GetObjectInputRange(OtherSub, FastDecode.ObjectPath);
			if (ImportData == null) return ImplFlags;

			double MaximumValue = 9.5;
			int ConnectionPath = (int)Math.Truncate(ImplFlags.Height/MaximumValue);
			
			int StartRow = ImportData.TopLeft.Row;
			int EndRow = ImportData.BottomRight.Row;
			
			int RightBottom = SelectedOption - ConnectionPath;
			if (RightBottom < 0) RightBottom = 0;

			int ComparePtrSize = StartRow + SelectedOption -1 ;


			TUIRectangle ImmediateRendering = new TUIRectangle(ImplFlags.Left + 5 * ButtonReset, ImplFlags.Top, ImplFlags.Width - 10 * ButtonReset, MaximumValue);
			
			// The loop also stops after the range's last row, so short ranges leave empty space.
			for (int i = StartRow + RightBottom; i < Math.Min(EndRow + 1, StartRow + RightBottom + ConnectionPath); i ++)
			{
				if (i == ComparePtrSize)
					using (TUISolidBrush LifetimeAlias = TUISolidBrush.Create(Colors.LightBlue))
					{
						MinimumAge.FindEventNode(null, LifetimeAlias, ImmediateRendering.X - 5 * ButtonReset, ImmediateRendering.Y, ImmediateRendering.Width + 10 * ButtonReset, ImmediateRendering.Height);
					}


				int TempFormat = -1;
				TUIColor ExpectedAlgorithm = TUIColor.Empty;
				int OutSheetIndex = String.IsNullOrEmpty(ImportData.TopLeft.Sheet) ? OverrideOnly.ActiveSheet : OverrideOnly.GetSheetIndex(ImportData.TopLeft.Sheet);
				object DefaultValue = OverrideOnly.GetCellValue(OutSheetIndex, i, ImportData.TopLeft.Col, ref TempFormat);

				TRichString ParentUri = TFlxNumberFormat.FormatValue(DefaultValue, OverrideOnly.GetFormat(TempFormat).Format, ref ExpectedAlgorithm, OverrideOnly);
				// Empty text is not drawn, but the row position still advances.
				if (!String.IsNullOrEmpty((string)ParentUri))
					InStates(MinimumAge, OverrideOnly, ButtonReset, LifetimeEvent, Subscription, ReportedError, ref ImmediateRendering, ParentUri);	
				ImmediateRendering.Y += MaximumValue;
			}

			return ImplFlags;
		}


		/// <summary>
		/// Spinner: two stacked buttons, each filling its half of the bounds, with an up arrow on
		/// top and a down arrow below.
		/// </summary>
		public TUIRectangle WriteReference(int IconFile, ControlColor HoistedVariant, bool EnableSsl, OPWrapper2 AFloat)
		{
			using (TUIPen VersionPath = TUIPen.Create(Colors.Silver))
			{
				double Popup1 = ImplFlags.Width;

				EqualsAny(MinimumAge, ButtonReset, new TUIRectangle(ImplFlags.Left, ImplFlags.Top, Popup1, ImplFlags.Height/2), VersionPath, Popup1, true);
				EqualsAny(MinimumAge, ButtonReset, new TUIRectangle(ImplFlags.Left, ImplFlags.Top + ImplFlags.Height/2, Popup1, ImplFlags.Height/2), VersionPath, Popup1, false);
			}


			return ImplFlags;
		}

		/// <summary>
		/// Vertical scroll bar: square buttons of side W at the top and bottom, and a 4*ButtonReset
		/// tall azure thumb placed along the track by (value - min)/(max - min). The thumb is
		/// omitted when max is not above min or the value lies outside the range. Example: W 20, H
		/// 200, ButtonReset 1, range 0..100, value 25 puts the thumb centre at Top + 22 + 156*0.25
		/// = Top + 61.
		/// </summary>
		public TUIRectangle GetFrom(int InvertedList, ControlColor NodeValue, bool CorModule2, OPWrapper2 FileID)
		{
			using (TUIPen VersionPath = TUIPen.Create(Colors.Silver))
			{
				MinimumAge.FindEventNode(VersionPath, MinimumAge.RenderResult, ImplFlags.Left, ImplFlags.Top, ImplFlags.Width, ImplFlags.Height);
				
				double CachedAlgo = ImplFlags.Width;

				EqualsAny(MinimumAge, ButtonReset, new TUIRectangle(ImplFlags.Left, ImplFlags.Top, CachedAlgo, CachedAlgo), VersionPath, CachedAlgo, true);

				EqualsAny(MinimumAge, ButtonReset, new TUIRectangle(ImplFlags.Left, ImplFlags.Bottom - CachedAlgo, CachedAlgo, CachedAlgo), VersionPath, CachedAlgo, false);


				TSpinProperties GenericPoints = OverrideOnly.GetObjectSpinProperties(InvertedList, FastDecode.ObjectPath);
				double BeforeEtagFile = GenericPoints.Min;
				double LogConstraintsPath = GenericPoints.Max;
				double SchedulingPath = OverrideOnly.GetObjectSpinValue(InvertedList, FastDecode.ObjectPath);

				double BufferValue = 2*ButtonReset;

				double KeyFile = ImplFlags.Top + CachedAlgo + BufferValue;
				if (LogConstraintsPath - BeforeEtagFile > 0 && SchedulingPath >= BeforeEtagFile && SchedulingPath <= LogConstraintsPath)
				{
					KeyFile += (ImplFlags.Height - 2 * CachedAlgo - 2*BufferValue)*(SchedulingPath - BeforeEtagFile)/(LogConstraintsPath - BeforeEtagFile);
				
					using (TUIBrush TagId = TUISolidBrush.Create(Colors.Azure))						 
						MinimumAge.FindEventNode(VersionPath, TagId, ImplFlags.Left, KeyFile - BufferValue, ImplFlags.Width, 2 * BufferValue);
				}

			
			}


			return ImplFlags;
		}

        /// <summary>
        /// Draws a button square of side SmtpServer at the right edge over the full height, filled
        /// Gainsboro with the given pen, and a triangle S/2 wide and S/4 tall inside it. NameStyle
        /// true points the triangle up and false points it down. Returns the area left of the
        /// button, inset 5*ColorReference on each side.
        /// </summary>
        private static TUIRectangle EqualsAny(OrderItem IsFinal, double ColorReference, TUIRectangle IfMatchETag, TUIPen EmployeeId, double SmtpServer, bool NameStyle)
        {
			// The sign of the divisor sets which side of the centre the base and the tip fall on.
			double Horizontal = NameStyle ? -8 : 8;

			using (TUIBrush Rows = TUISolidBrush.Create(Colors.Gainsboro))
			{
				IsFinal.FindEventNode(EmployeeId, Rows, IfMatchETag.Right - SmtpServer, IfMatchETag.Top, SmtpServer, IfMatchETag.Height);
			}

			IsFinal.PageData(IsFinal.Northing, IsFinal.Clauses, new TPointF[] {
                new TPointF(IfMatchETag.Right - SmtpServer*3/4, (IfMatchETag.Top + IfMatchETag.Bottom)/2 - SmtpServer/Horizontal),
                new TPointF(IfMatchETag.Right - SmtpServer/4, (IfMatchETag.Top + IfMatchETag.Bottom)/2 - SmtpServer/Horizontal),
                new TPointF(IfMatchETag.Right - SmtpServer/2, (IfMatchETag.Top + IfMatchETag.Bottom)/2 + SmtpServer/Horizontal) });

			return new TUIRectangle(IfMatchETag.Left + 5 * ColorReference, IfMatchETag.Top, IfMatchETag.Width  - SmtpServer - 10 * ColorReference, IfMatchETag.Height);
		}

		/// <summary>
		/// Rounded rectangle with a fixed corner factor of 0.1, using the RenderResult brush, the
		/// Northing pen and no clipping style.
		/// </summary>
		public TUIRectangle AssertMotion()
		{
			return Concat(MinimumAge, ImplFlags, TClippingStyle.None, 0.1, MinimumAge.RenderResult, MinimumAge.Northing);
		}	
	}
}
