/*
 * Draws a sheet's or chart's drawing objects (shapes, shape text, form controls, embedded charts
 * and hyperlink areas) onto a BulkUpdater target, and renders a single shape into an image or an
 * SVG string. ByteAndUShort walks a shape list and calls HandleCreated several times per shape:
 * once with Exclude clipping, then once or twice for shadows, then for the shape itself, then for
 * hyperlinks. HandleCreated finds the bounds through AddImpl and MessageEvent, shifts them for
 * shadows with EndOfWord, draws geometry through TestTake, recurses into group children and draws
 * text with UnloadAssembly. ProcessEndRead and ConvertToAst size a canvas with TestIncDouble,
 * which allows for rotation and shadows, then build a new FieldFinder and run the same
 * ByteAndUShort path. Calls on First come in pairs: FixParent with RenderControl, OnKeyInputEnd
 * with FatalFormat, and IsLower with GetIndex; the closing calls of the last two pairs sit in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Xml;


namespace FlexCel.Render
{
	#region Class FieldFinder
	/// <summary>
	/// Keeps the drawing context for one rendering run. The same instance serves every recursive
	/// HandleCreated call, and AddAll reuses it to draw the objects inside an embedded chart.
	/// </summary>
	internal class FieldFinder 
	{
		#region Variables
		/// <summary>
		/// Workbook the shapes belong to; used for theme fonts and colors and handed to every shape
		/// and text drawing helper.
		/// </summary>
		private ExcelFile DataStrategy;
		/// <summary>
		/// Target that receives all drawing calls; the static entry points create their own target
		/// and pass it in here.
		/// </summary>
		private BulkUpdater First;
		/// <summary>
		/// Passed unchanged to form controls and to text drawing.
		/// </summary>
		private MetricsLevel CenterBefore;
		/// <summary>
		/// Scale factor: it multiplies shadow offsets in EndOfWord and is handed to every drawing
		/// helper. The static entry points set it from their zoom argument.
		/// </summary>
		private double ChainIndex;
		/// <summary>
		/// Flags of object kinds to leave out. The Images flag stops ByteAndUShort from drawing
		/// anything, and the Hyperlynks flag suppresses link areas.
		/// </summary>
		private THidePrintObjects OverheadValid;
		private bool Hash1;
		/// <summary>
		/// Maps cell-based anchors to rectangles in MessageEvent; it is also passed, together with
		/// Hash1, to list-type form controls and to text drawing.
		/// </summary>
		private AlbumCase RemoveButton;

		/// <summary>
		/// Margin in points kept inside each edge of the area when anchors given in chart
		/// coordinates are mapped.
		/// </summary>
		internal const double Prepare1 = 5;

		#endregion

		#region Constructors
		/// <summary>
		/// Only stores the context; the caller keeps ownership of the target and the workbook.
		/// </summary>
		internal FieldFinder(
			ExcelFile Layouts, BulkUpdater Pooled,
			MetricsLevel SearchFor, double VarianceToken, 
			THidePrintObjects MainMenu, bool IsError, AlbumCase ResourceName)
		{
			DataStrategy = Layouts;
			First = Pooled;
			this.CenterBefore = SearchFor;
			this.ChainIndex  = VarianceToken;
			OverheadValid  = MainMenu;
			Hash1  = IsError;
			RemoveButton  = ResourceName;
		}

        #endregion

        #region Private Methods
        /// <summary>
        /// Normalizes the angle to 0 up to 360 degrees. For 45 up to 135 and 225 up to 315 it swaps
        /// width and height around the unchanged center and returns true; otherwise the rect is
        /// untouched. Example: X=0, Y=0, width 100, height 40 at 90 degrees has center (50, 20) and
        /// becomes X=30, Y=-30, width 40, height 100.
        /// </summary>
        private static bool LineUp3(ref TUIRectangle Capabilities, double TypExpression)
		{
			while (TypExpression < 0) TypExpression += 360;
			// The loop above has already lifted negative angles, so -90 ends up as 270 here, and
			// 450 becomes 90.
			TypExpression %= 360;
			if ((TypExpression >= 45 && TypExpression < 135) || (TypExpression >= 225 && TypExpression < 315)) //need to swap height and width so that is only one rotation.
			{
				double CenterX = Capabilities.X + Capabilities.Width / 2;
				double CenterY = Capabilities.Y + Capabilities.Height / 2;
				double NewHalfWidth = Capabilities.Width / 2;
				double NewHalfHeight = Capabilities.Height / 2;

				Capabilities.X = CenterX - NewHalfHeight;
				Capabilities.Y = CenterY - NewHalfWidth;
				double T = Capabilities.Width;
				Capabilities.Width = Capabilities.Height;
				Capabilities.Height = T;
				return true;
			}
			return false;
		}
		
		//Modifies bounds, and returns true if the anchor is inside the bounds or false if it doesn't need to be rendered.
		private bool MessageEvent(TClientAnchor Boolean1, TXlsCellRange BuiltinType, TUIRectangle PropertyMap, double DBDatabase, out TUIRectangle WriteSymbols) 
		{
			// WriteSymbols stays empty when false is returned, so callers must check the result
			// before they use it.
			WriteSymbols = TUIRectangle.Empty;
			TClientAnchor Anchor = Boolean1;
			// Chart-coordinate anchors run from 0 to 4000 across PropertyMap after Prepare1 is
			// removed from each side, and no cell range check applies. Example: left 0 and width
			// 410 leave 400 usable points, so Col1 = 2000 maps to 5 + 400 * 0.5 = 205.
			if (Anchor.ChartCoords)
			{
				WriteSymbols = TUIRectangle.FromLTRB(
					PropertyMap.Left + Prepare1  + ((PropertyMap.Width - 2 * Prepare1) * Anchor.Col1 / 4000.0),
					PropertyMap.Top + Prepare1 + ((PropertyMap.Height - 2 * Prepare1) * Anchor.Row1 / 4000.0),
					PropertyMap.Left + Prepare1 + ((PropertyMap.Width - 2 * Prepare1) * Anchor.Col2 / 4000.0),
					PropertyMap.Top + Prepare1 + ((PropertyMap.Height - 2 * Prepare1) * Anchor.Row2 / 4000.0));
			}
			else
			{
				// A cell anchor is culled only when it lies wholly outside the range: it starts
				// right of it or below it, or it ends left of it or above it. Partial overlap
				// still renders.
				if (Anchor.Col1 > BuiltinType.Right
					|| Anchor.Row1 > BuiltinType.Bottom) return false;
				if (Anchor.Col2 < BuiltinType.Left
					|| Anchor.Row2 < BuiltinType.Top) return false;

				WriteSymbols = RemoveButton.SaveToFile(BuiltinType, PropertyMap, Anchor);
			}

			// A child anchor narrows the rect to its fractional part before the rotation swap is
			// applied.
			InsertItemsAt(Boolean1, ref WriteSymbols);
			LineUp3(ref WriteSymbols, DBDatabase);

            return true;
		}

		/// <summary>
		/// Treats the ChildAnchor values Dx1, Dy1, Dx2 and Dy2 as fractions of the current rect;
		/// with no child anchor the rect stays as it is. Example: left 10, width 100, Dx1 0.25 and
		/// Dx2 0.75 give left 35 and width 50.
		/// </summary>
		private static void InsertItemsAt(TClientAnchor IsTraceEnabled, ref TUIRectangle Accuracy)
		{
			if (IsTraceEnabled.ChildAnchor != null)
			{
				double BundleService = IsTraceEnabled.ChildAnchor.Dx1;
				double SetContext = IsTraceEnabled.ChildAnchor.Dy1;
				double InUseValue = IsTraceEnabled.ChildAnchor.Dx2;
				double BuilderEntity = IsTraceEnabled.ChildAnchor.Dy2;

				double OriginalMonth = Accuracy.Width;
				double Design = Accuracy.Height;
				Accuracy = new TUIRectangle(Accuracy.Left + OriginalMonth * BundleService,
					Accuracy.Top + Design * SetContext,
					OriginalMonth * (InUseValue - BundleService),
					Design * (BuilderEntity  - SetContext));
			}
		}

		/// <summary>
		/// Draws each entry of MaxServerCount, from index 0 to UseDBLocks - 1. RemovalLength makes
		/// a shape count as printable even when its Print flag is off. Hidden shapes and comments
		/// are always skipped. Processes is the cell range used to cull cell anchors, ShowHelp is
		/// the area those cells map into, and Architecture is passed through to picture and control
		/// drawing.
		/// </summary>
		public void ByteAndUShort(IEmbeddedObjects Architecture, PartitionKind MaxServerCount, TXlsCellRange Processes, TUIRectangle ShowHelp, bool RemovalLength)
		{
			if ((OverheadValid & THidePrintObjects.Images) != 0) return;

			for (int i = 0; i < MaxServerCount.UseDBLocks ; i++)
			{
				TShapeProperties TopEntry = MaxServerCount[i];
				// Decimal128 is passed down as the object index used by picture, control and chart
				// lookups; AddAll and the static entry points set it before adding a shape.
				int ShapeId = TopEntry.Decimal128;

				if ((TopEntry.Print || RemovalLength) && TopEntry.Visible)
				{
                    if (TopEntry.ObjectType != TObjectType.Comment)
                    {
                        bool HasShadow;

                        // Opens the per-shape call pair that RenderControl closes after the
                        // hyperlink pass, tagged by object kind and alternate text.
                        First.FixParent(SetFontWeight(TopEntry.ObjectType), TopEntry.GetAlternateText());

                        bool DoClip = false;
                        bool TextBoundsPut2 = false;
                        try
                        {
                            // First pass: CoreQueues is MaximumAge and clipping is Exclude.
                            // HandleCreated sets DoClip when it opens OnKeyInputEnd, and the
                            // finally below calls FatalFormat only in that case, even if drawing
                            // throws.
                            ParentSource Params = new ParentSource(ImportFixture.MaximumAge, 1);

                            HandleCreated(
                                Architecture,
                                ShapeId,
                                TopEntry,
                                Processes, ShowHelp,
                                Params, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref DoClip, RemovalLength, false);

                            Params.CoreQueues = ImportFixture.JobtypeField;
                            Override Shadow = Override.ElseIf;

                            // Without ShapeOptions the shadow type stays ElseIf, so only one
                            // shadow pass runs.
                            if (TopEntry.ShapeOptions != null)
                            {
                                Shadow = (Override)TopEntry.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                            }

                            // Only these two shadow types get the extra pass with AssignSym 2,
                            // drawn before the pass with AssignSym 1; EndOfWord reads the second
                            // offsets for the same two types.
                            HasShadow = Shadow == Override.ContactsCreate || Shadow == Override.VersionField;

                            if (HasShadow)
                            {
                                Params.AssignSym = 2;
                                HandleCreated(
                                    Architecture,
                                    ShapeId,
                                    TopEntry,
                                    Processes, ShowHelp,
                                    Params, TClippingStyle.None, TUIRectangle.Empty, false, ref TextBoundsPut2, RemovalLength, false);
                            }

                            Params.AssignSym = 1;
                            HandleCreated(
                                Architecture,
                                ShapeId,
                                TopEntry,
                                Processes, ShowHelp,
                                Params, TClippingStyle.None, TUIRectangle.Empty, false, ref TextBoundsPut2, RemovalLength, false);
                        }
                        finally
                        {
                            if (DoClip)
                            {
                                First.FatalFormat();
                            }
                        }

                        // The last pass uses a fresh ParentSource with CShort and lets link areas
                        // be added unless hyperlinks are hidden.
                        bool HasLink = (OverheadValid & THidePrintObjects.Hyperlynks) == 0;
                        
                        HandleCreated(
                            Architecture,
                            ShapeId,
                            TopEntry,
                            Processes, ShowHelp,
                            new ParentSource(ImportFixture.CShort, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref TextBoundsPut2, RemovalLength, HasLink);

                        First.RenderControl();
                    }
				}
			}
		}

		/// <summary>
		/// Charts get one tag value and every other object kind gets the other.
		/// </summary>
		private MvxImage SetFontWeight(TObjectType InsertedText)
		{
			TObjectType Shells = InsertedText;
			switch (Shells)
			{
				case TObjectType.Chart:
					return MvxImage.Typearg;
				default:
					return MvxImage.Cookietype;
			}
		}

		#region Shadows and first shape.
		/// <summary>
		/// Computes a shape's bounds, its rotation, whether it is drawn, and whether a rotated
		/// context is needed. Rotation is read with As1616 and changes sign when exactly one of
		/// FlipH and FlipV is set. Group children (Descendants true) start from Nickname, the group
		/// frame, narrowed by their child anchor; other shapes go through MessageEvent. A shape
		/// without an anchor is never visible. MissingElement is set only for visible shapes with
		/// nonzero rotation.
		/// </summary>
		private void AddImpl(TXlsCellRange FilePattern, TUIRectangle ListItemText, TShapeProperties ScriptPack, TUIRectangle Nickname, bool Descendants, out TUIRectangle AutoPostBack, out double IsProtected, out bool DataSize, out bool MissingElement)
		{
			MissingElement = false;
			AutoPostBack = new TUIRectangle();
			IsProtected = 0;

            if (ScriptPack.ShapeOptions != null)
            {
                IsProtected = ScriptPack.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (ScriptPack.FlipH ^ ScriptPack.FlipV) IsProtected = -IsProtected;
            }

            DataSize = false;

			if (ScriptPack.Anchor != null)
			{
				if (Descendants)
				{
					DataSize = true;
					AutoPostBack = Nickname;
					InsertItemsAt(ScriptPack.Anchor, ref AutoPostBack);
					LineUp3(ref AutoPostBack, IsProtected);
				}
				else
				{
					DataSize = MessageEvent(ScriptPack.Anchor, FilePattern, ListItemText, IsProtected, out AutoPostBack);
				}
			}

            if (IsProtected != 0)
            {
                if (DataSize)
                {
                    MissingElement = true;
                }
            }
        }

		/// <summary>
		/// Opens a context rotated by minus the angle around the rect's center; each caller pairs
		/// it with First.GetIndex in a finally block.
		/// </summary>
		private void IsLower(TUIRectangle IsInUpdate, double OptionalInt)
		{
			First.MakeRegion();
			First.GetSignarture((IsInUpdate.Left + IsInUpdate.Right) / 2, (IsInUpdate.Top + IsInUpdate.Bottom) / 2, -OptionalInt);
		}

		/// <summary>
		/// Maps the four corners through TestNor and returns their axis-aligned bounding box, so a
		/// transformed rect yields the box that encloses it.
		/// </summary>
		private static TUIRectangle GetAvatar(TUIRectangle RouteParam, BulkUpdater AsInt32)
		{
            TPointF a = AsInt32.TestNor(new TPointF(RouteParam.Left, RouteParam.Top));
            TPointF b = AsInt32.TestNor(new TPointF(RouteParam.Right, RouteParam.Top));
            TPointF c = AsInt32.TestNor(new TPointF(RouteParam.Left, RouteParam.Bottom));
            TPointF d = AsInt32.TestNor(new TPointF(RouteParam.Right, RouteParam.Bottom));

            double RuntimeProperty1 = Math.Min(Math.Min(Math.Min(a.X, b.X), c.X), d.X);
            double FieldParsed3 = Math.Max(Math.Max(Math.Max(a.X, b.X), c.X), d.X);
            double ForStart = Math.Min(Math.Min(Math.Min(a.Y, b.Y), c.Y), d.Y);
            double Aggregate = Math.Max(Math.Max(Math.Max(a.Y, b.Y), c.Y), d.Y);

            return TUIRectangle.FromLTRB(RuntimeProperty1, ForStart, FieldParsed3, Aggregate);
		}
		#endregion

		#endregion

		#region Internal Methods
		/// <summary>
		/// Shifts a rect by the shadow offset, and for one shadow type also scales it. Offsets are
		/// in EMUs at 12700 per point, default to 25400 (2 points) and are then multiplied by
		/// Finder. With StartKey 2 and a double-shadow type, the second offsets are read, and they
		/// default to the first ones negated.
		/// </summary>
		internal static void EndOfWord(double Finder, TShapeProperties ValueProvider, ref TUIRectangle PossiblyEmpty, int StartKey)
		{
            Override Shadow = (Override)ValueProvider.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
			int dx = (int)ValueProvider.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 12700 * 2);
			int dy = (int)ValueProvider.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 12700 * 2);
			if (StartKey == 2 && (Shadow == Override.ContactsCreate || Shadow == Override.VersionField))
			{
				dx = (int)ValueProvider.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -dx);
				dy = (int)ValueProvider.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -dy);
			}

			// For this type the shadow is also scaled. Unless an origin is -0.5, the width or
			// height lost to scaling is added to the offset. Example: width 100, sx 0.5, origin 0
			// and a 2-point offset give X + 52 and width 50.
			if (Shadow == Override.LBracket)
			{
				double sx = ValueProvider.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
				double sy = ValueProvider.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);
				double dxi = dx / 12700.0 * Finder;
				double dye = dy / 12700.0 * Finder;
				double OriginX = ValueProvider.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
				if (OriginX != -.5)  
				{
					dxi += PossiblyEmpty.Width * (1 - sx);
				}
				double OriginY = ValueProvider.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
				if (OriginY != -.5) 
				{
					dye += PossiblyEmpty.Height * (1 - sy);
				}

				PossiblyEmpty.X += dxi;
				PossiblyEmpty.Y += dye;
				PossiblyEmpty.Width *= sx;
				PossiblyEmpty.Height *= sy;
			}
			else
			{
				PossiblyEmpty.X += dx / 12700.0 * Finder;
				PossiblyEmpty.Y += dy / 12700.0 * Finder;
			}
		}
		#endregion

		#region Handling a shape
		/// <summary>
		/// Draws one shape for one pass and recurses into its children. Bounds are computed when
		/// CoreQueues is zero or when bit 1 of fshadowObscured is set; otherwise Visible stays
		/// false and only the children are visited. Updated is passed by ref through every child
		/// call, so the clipping pair is opened once per pass. Street2 allows link areas.
		/// </summary>
		private void HandleCreated(IEmbeddedObjects IsOther, int RecurMismatch, 
			TShapeProperties TargetResult, TXlsCellRange IsDeferred,
			TUIRectangle Applies, ParentSource SubSomething, TClippingStyle BoundType, TUIRectangle ArchiveEvery, bool AllowDocking, 
			ref bool Updated, bool IsByRef, bool Street2)
		{
			TUIRectangle TextBounds = new TUIRectangle(0, 0, 0, 0);
			bool Visible = false;
			double ShadowAngle = 0;
			bool ClipShadow = false;
			bool PushTextTo = true;
			if (SubSomething.CoreQueues == 0
				|| (TargetResult.ShapeOptions != null && TargetResult.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
			{
				AddImpl(IsDeferred, Applies, TargetResult, ArchiveEvery, AllowDocking, out TextBounds, out ShadowAngle, out Visible, out ClipShadow);
			}

			// On passes with nonzero CoreQueues, the visible bounds are treated as a shadow pass.
			if (Visible && SubSomething.CoreQueues != 0)
			{
				// Shadow offsets apply only when BoundType is the enum's zero value.
				if (BoundType == 0) EndOfWord(ChainIndex, TargetResult, ref TextBounds, SubSomething.AssignSym);
				// When bit 0 of fshadowObscured is set, the rest of this call, children included,
				// sees MaximumAge; otherwise the shape is drawn only when there is no clipping.
				if (TargetResult.ShapeOptions != null && BoolValueConst(TargetResult)) SubSomething.CoreQueues = ImportFixture.MaximumAge;
				else PushTextTo = BoundType == TClippingStyle.None;
			}

			// Rotation is opened around the shape's center before anything is drawn; the outer
			// finally closes it.
			if (ClipShadow) IsLower(TextBounds, ShadowAngle);
			// FinalShadow starts as the plain bounds and is replaced when a drawing helper reports
			// other bounds; text is laid out inside it.
			TUIRectangle FinalShadow = TextBounds;


            try
            {
                #region Normal shape
                if (Visible)
                {
                    if (PushTextTo)
                    {
                        // The first shape drawn with clipping opens OnKeyInputEnd; ByteAndUShort
                        // closes it with FatalFormat.
                        if (!Updated && BoundType != 0)
                        {
                            Updated = true;
                            First.OnKeyInputEnd();
                        }

                        // Shape types inside this enum range get their text-art drawing before the
                        // geometry.
                        if (TargetResult.ShapeType >= TShapeType.TextPlainText && TargetResult.ShapeType <= TShapeType.TextCanDown)
                        {
                            new AXmlObject(First, DataStrategy, TargetResult, SubSomething, TextBounds, ChainIndex, BoundType).CheckNumeric();
                        }

                        // Shapes that have RetentionDays, other than pictures and host controls,
                        // are drawn whole by EntryAuto. Everything else goes through the per-type
                        // geometry in TestTake.
                        if ((TargetResult.ShapeType != TShapeType.PictureFrame) && (TargetResult.ShapeType != TShapeType.HostControl) && TargetResult.RetentionDays != null)
                        {
                            FinalShadow = new EntryAuto(First, DataStrategy, TargetResult, SubSomething, TextBounds, ChainIndex, BoundType).TryPutRecord(); //May return the bound of the metafile if it is bigger than that.
                        }
                        else
                        {
                            TestTake(IsOther, RecurMismatch, TargetResult, SubSomething, BoundType, IsByRef, ref TextBounds, ref FinalShadow);
                        }

                        // Link areas are added only on a pass whose CoreQueues is zero and when
                        // Street2 allows them. Links into the current workbook, and links with
                        // empty text, add nothing.
                        if (Street2 && (SubSomething.CoreQueues == 0) && TargetResult.ShapeOptions != null)
                        {
                            THyperLink Link = (THyperLink)TargetResult.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
                            if (Link != null)
                            {
                                TUIRectangle Angle = GetAvatar(TextBounds, First);

                                if (Link.LinkType != THyperLinkType.CurrentWorkbook && Link.Text != null && Link.Text.Length > 0)
                                {
                                    First.GetBundles(Angle.X, Angle.Y, Angle.Width, Angle.Height, Link.Text, Link.Hint);
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Children
                if (TargetResult.ChildrenCount > 0)
                {
                    TUIRectangle NewAppliesTo;
                    bool DescendantsChildren;
                    double ChildrenShadowAngle = 0;
                    bool ChildrenClipShadow = false;
                    try
                    {
                        // When child 1 is NotPrimitive, it defines the group frame: its bounds
                        // become ArchiveEvery and AllowDocking turns on, so children from 2 onward
                        // are placed inside it through their child anchors. The loop starts at 2,
                        // so child 1 itself is never drawn.
                        if (TargetResult.ChildrenCount > 1 && TargetResult.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            AddImpl(IsDeferred, Applies, TargetResult.Children(1), ArchiveEvery, AllowDocking, out NewAppliesTo, out ChildrenShadowAngle, out DescendantsChildren, out ChildrenClipShadow);

                            if (ChildrenClipShadow)
                            {
                                IsLower(NewAppliesTo, ChildrenShadowAngle);
                            }

                            ArchiveEvery = NewAppliesTo;
                            AllowDocking = true;
                        }

                        for (int i = 2; i <= TargetResult.ChildrenCount; i++)
                        {
                            TShapeProperties s = TargetResult.Children(i);
                            HandleCreated(
                                IsOther,
                                RecurMismatch,
                                s,
                                IsDeferred,
                                Applies,
                                SubSomething,
                                BoundType,
                                ArchiveEvery, AllowDocking, ref Updated,
                                IsByRef, Street2);
                        }
                    }
                    finally
                    {
                        // Closes the rotation that IsLower opened for the group frame, even if a
                        // child throws.
                        if (ChildrenClipShadow)
                        {
                            First.GetIndex();
                        }
                    }
                }
                #endregion

                #region Text For child
                // Text that rotates with the shape is drawn here, while the rotation opened by
                // IsLower is still active.
                if (Visible)
                {
                    if (SubSomething.CoreQueues == 0)
                    {
                        if (TargetResult.RotateTextWithShape)
                        {
                            UnloadAssembly(TargetResult, FinalShadow);
                        }
                    }
                }
                #endregion
            }
            finally
            {
                if (ClipShadow)
                {
                    First.GetIndex();
                }
            }

            // Text that does not rotate with the shape is drawn only after that rotation has been
            // closed.
            if (Visible)
            {
                if (SubSomething.CoreQueues == 0)
                {
                    if (!TargetResult.RotateTextWithShape)
                    {
                        UnloadAssembly(TargetResult, FinalShadow);
                    }
                }
            }
		}
		
		/// <summary>
		/// Reads bit 0 of fshadowObscured; HandleCreated calls this only after it has checked that
		/// ShapeOptions is not null.
		/// </summary>
		private bool BoolValueConst(TShapeProperties RunningVersion)
		{
				return RunningVersion.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
		}
		
		/// <summary>
		/// Wraps the shape in a ConstantFold drawer and tries the basic shapes first; any type
		/// MakeReference declines goes to Quoted2. SomeField2 keeps its incoming bounds when the
		/// chosen branch returns none.
		/// </summary>
		private void TestTake(IEmbeddedObjects BeginRegexType, int IndexSizes, TShapeProperties ResetPalette, ParentSource ServiceType, TClippingStyle SetOnly, bool DirectionToken, ref TUIRectangle IsIdentity, ref TUIRectangle SomeField2)
		{
			ConstantFold Ter = new ConstantFold(First, DataStrategy, ResetPalette, ServiceType, IsIdentity, ChainIndex, SetOnly);

			if (MakeReference(BeginRegexType, Ter, IndexSizes, DirectionToken, ref SomeField2)) return;
			Quoted2(BeginRegexType, Ter, IndexSizes, DirectionToken, ref SomeField2);
		}
		
		/// <summary>
		/// Returns false for any type it does not draw, including Star, Arrow, HomePlate and the
		/// text shapes listed before default, so that Quoted2 handles them. Rectangles, text boxes
		/// and pictures leave Conference unchanged.
		/// </summary>
		private bool MakeReference(IEmbeddedObjects ReadCallCount, ConstantFold ParsedName, int HoistedReturn, bool FieldProps, ref TUIRectangle Conference)
		{
			switch (ParsedName.IntProperty2)
			{
				case TShapeType.Rectangle:
				case TShapeType.FlowChartProcess:
				case TShapeType.TextBox:
					ParsedName.IsAbstract();
					break;
				case TShapeType.RoundRectangle:
				case TShapeType.FlowChartAlternateProcess:
					Conference = ParsedName.GetTimeSpan();
					break;
				case TShapeType.Ellipse:
				case TShapeType.FlowChartConnector:
					Conference = ParsedName.RemoveFlag();
					break;
				case TShapeType.IsocelesTriangle:
				case TShapeType.FlowChartExtract:
					Conference = ParsedName.BeginCreate();
					break;
				case TShapeType.RightTriangle:
					Conference = ParsedName.OutputJson1();
					break;
				case TShapeType.Line:
				case TShapeType.StraightConnector1:
					Conference = ParsedName.AddRenderer();
					break;
				case TShapeType.Diamond:
				case TShapeType.FlowChartDecision:
					Conference = ParsedName.RaiseClosed();
					break;
				case TShapeType.Parallelogram:
					// Parallelogram and FlowChartInputOutput share one drawer and differ only in
					// this argument; Trapezoid and Hexagon follow the same pattern with their
					// flow-chart counterparts below.
					Conference = ParsedName.WriteLeb128(5400);
					break;
				case TShapeType.FlowChartInputOutput:
					Conference = ParsedName.WriteLeb128(4320);
					break;
				case TShapeType.Trapezoid:
					Conference = ParsedName.Route2(5400, false);
					break;
				case TShapeType.FlowChartManualOperation:
					Conference = ParsedName.Route2(4320, false);
					break;
				case TShapeType.Octagon:
					Conference = ParsedName.HavingToWhere();
					break;
				case TShapeType.Hexagon:
					Conference = ParsedName.AsText(5400);
					break;
				case TShapeType.FlowChartPreparation:
					Conference = ParsedName.AsText(4320);
					break;
				case TShapeType.Pentagon:
					Conference = ParsedName.ParsePaths();
					break;
				case TShapeType.Plus:
					Conference = ParsedName.Freeze();
					break;
				case TShapeType.Cube:
					Conference = ParsedName.IsJsonType();
					break;
				case TShapeType.Bevel:
					Conference = ParsedName.ExtensionTest2();
					break;
				case TShapeType.FoldedCorner:
					Conference = ParsedName.AssignTypes();
					break;
				case TShapeType.SmileyFace:
					Conference = ParsedName.CreateProcess();
					break;
				case TShapeType.Donut:
					Conference = ParsedName.GetMvid();
					break;
				case TShapeType.NoSmoking:
					Conference = ParsedName.ParseJoin();
					break;
				case TShapeType.Heart:
					Conference = ParsedName.CreateDefault();
					break;
				case TShapeType.LightningBolt:
					Conference = ParsedName.SignIn();
					break;
				case TShapeType.Arc:
					Conference = ParsedName.UnexpectedEnd();
					break;
				case TShapeType.Plaque:
					Conference = ParsedName.RShiftSByte();
					break;
				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
					Conference = ParsedName.GetListRoot();
					break;
				case TShapeType.Sun:
					Conference = ParsedName.GetSymbolName();
					break;
				case TShapeType.Moon:
					Conference = ParsedName.TakePicture();
					break;
				case TShapeType.Star:
				case TShapeType.Arrow:
				case TShapeType.ThickArrow:
				case TShapeType.HomePlate:
				case TShapeType.Balloon:
				case TShapeType.Seal:
				case TShapeType.TextSimple:
				case TShapeType.TextOctagon:
				case TShapeType.TextHexagon:
				case TShapeType.TextCurve:
				case TShapeType.TextWave:
				case TShapeType.TextRing:
				case TShapeType.TextOnCurve:
				case TShapeType.TextOnRing:
				// The listed types share the default branch, and returning false hands them to
				// Quoted2.
				default:
					return false;
				case TShapeType.PictureFrame:
					ParsedName.SimpleNames(ReadCallCount, HoistedReturn);
					break;
				case TShapeType.BracketPair:
					Conference = ParsedName.GetTimeSpan();
					break;
			}
			return true;
		}

		/// <summary>
		/// Draws the remaining shape types and writes the bounds they return into TestValue; any
		/// type not listed falls through to FindByCode.
		/// </summary>
		private void Quoted2(IEmbeddedObjects Profile, ConstantFold BoolNull, int Tracks, bool TopBlock, ref TUIRectangle TestValue) 
		{
			switch (BoolNull.IntProperty2)
			{
				#region Callout
				case TShapeType.WedgeRectCallout:
					TestValue = BoolNull.CreateProperty(false);
					break;
				case TShapeType.WedgeRRectCallout:
					TestValue = BoolNull.CreateProperty(true);
					break;
				case TShapeType.WedgeEllipseCallout:
					TestValue = BoolNull.RemoveFlag();
					break;
				#endregion

				#region Arrow
				case TShapeType.Arrow:
					TestValue = BoolNull.ToVendor(false);
					break;
				case TShapeType.LeftArrow:
					TestValue = BoolNull.ToVendor(true);
					break;
				case TShapeType.UpArrow:
					TestValue = BoolNull.TestGDC(true);
					break;
				case TShapeType.DownArrow:
					TestValue = BoolNull.TestGDC(false);
					break;
				case TShapeType.LeftRightArrow:
					TestValue = BoolNull.KeyDown4();
					break;
				case TShapeType.UpDownArrow:
					TestValue = BoolNull.SetRange();
					break;
				case TShapeType.QuadArrow:
				case TShapeType.QuadArrowCallout:
					TestValue = BoolNull.GetDiagnostic();
					break;
				case TShapeType.NotchedRightArrow:
					TestValue = BoolNull.MakeArc();
					break;
				case TShapeType.StripedRightArrow:
					TestValue = BoolNull.AsReadFile();
					break;
				case TShapeType.HomePlate:
					TestValue = BoolNull.GetGetMethod();
					break;
				case TShapeType.Chevron:
					TestValue = BoolNull.AfterStart();
					break;
				#endregion

				#region Seal
				// The first argument equals a quarter of the number in the type name: 1 for Seal4
				// up to 8 for Seal32.
				case TShapeType.Seal4:
					TestValue = BoolNull.TestSerializeA(1, 8000);
					break;
				case TShapeType.Seal8:
					TestValue = BoolNull.TestSerializeA(2, 2800);
					break;
				case TShapeType.Seal16:
					TestValue = BoolNull.TestSerializeA(4, 2800);
					break;
				case TShapeType.Seal24:
					TestValue = BoolNull.TestSerializeA(6, 2800);
					break;
				case TShapeType.Seal32:
					TestValue = BoolNull.TestSerializeA(8, 2800);
					break;
				case TShapeType.Star:
					TestValue = BoolNull.PreserveTag();
					break;
				case TShapeType.IrregularSeal1:   
					TestValue = BoolNull.SetMax();
					break;
				case TShapeType.IrregularSeal2:
					TestValue = BoolNull.ConvertResult();
					break;
				#endregion

				#region Flowchart
				case TShapeType.FlowChartTerminator:
					TestValue = BoolNull.GetInterface();
					break;
				case TShapeType.FlowChartManualInput:
					TestValue = BoolNull.WriteReport();
					break;
				case TShapeType.FlowChartPunchedCard:
					TestValue = BoolNull.DispatchCommit();
					break;
				case TShapeType.FlowChartSummingJunction:
					TestValue = BoolNull.ParseRule();
					break;
				case TShapeType.FlowChartOr:
					TestValue = BoolNull.TestAuthSource();
					break;
				case TShapeType.FlowChartCollate:
					TestValue = BoolNull.CheckError();
					break;
				case TShapeType.FlowChartSort:
					TestValue = BoolNull.AddSuffix();
					break;
				case TShapeType.FlowChartMerge:
					TestValue = BoolNull.TestCase();
					break;
				case TShapeType.FlowChartOnlineStorage:
					TestValue = BoolNull.TestInc();
					break;
				case TShapeType.FlowChartDelay:
					TestValue = BoolNull.SignRequest();
					break;
				case TShapeType.FlowChartOffpageConnector:
					TestValue = BoolNull.MakeVariable();
					break;
				case TShapeType.FlowChartDisplay:
					TestValue = BoolNull.OverloadName();
					break;
				case TShapeType.FlowChartPredefinedProcess:
					TestValue = BoolNull.FromGammaValue();
					break;
				case TShapeType.FlowChartInternalStorage:
					TestValue = BoolNull.SetClassLong();
					break;
				#endregion

				#region Form Controls
				// Form controls and embedded charts are dispatched by object type in
				// GetBlobStorage.
				case TShapeType.HostControl:
					TestValue = GetBlobStorage(Profile, BoolNull, Tracks, CenterBefore, TopBlock);
					break;
				#endregion
				default:
					TestValue = BoolNull.FindByCode();
					break;
			}
		}

		/// <summary>
		/// Picks a drawer by object type. Charts are drawn through AddAll. Group boxes and charts
		/// skip SimpleNames, which every other type, including the default, calls first. Combo
		/// boxes, list boxes, spinners and scroll bars also get CenterBefore, Hash1 and
		/// RemoveButton. Charts and unlisted types return MetadataHeader as their bounds.
		/// </summary>
		private TUIRectangle GetBlobStorage(IEmbeddedObjects SymbolWriter, ConstantFold Combiner, int InsertMode, MetricsLevel Orientation, bool Mapped)
		{
			switch (Combiner.BackendError.ObjectType)
			{
				case TObjectType.Chart:
					AddAll(new AzureAD((ContinueKind)Combiner), InsertMode, Orientation, Mapped);
					return Combiner.MetadataHeader;
				case TObjectType.CheckBox:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.FormatTypeName(InsertMode);
				case TObjectType.OptionButton:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.ShowErrorImage(InsertMode);
				case TObjectType.GroupBox:
					return Combiner.Unprocessed(InsertMode);
				case TObjectType.Button:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.DoParse();
				case TObjectType.ComboBox:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.GivenBundle(InsertMode, CenterBefore, Hash1, RemoveButton);
				case TObjectType.ListBox:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.StoreDurably(InsertMode, CenterBefore, Hash1, RemoveButton);
				case TObjectType.Spinner:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.SeqReturnsSelf(InsertMode, CenterBefore, Hash1, RemoveButton);
				case TObjectType.ScrollBar:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.ConvertToSByte(InsertMode, CenterBefore, Hash1, RemoveButton);
				default:
					Combiner.SimpleNames(SymbolWriter, InsertMode);
					return Combiner.MetadataHeader;
			}
		}
		#endregion

		#region Additional Shapes and Data
		#region Charts
		/// <summary>
		/// Draws an embedded chart. Nothing is drawn when the chart is missing or has no series.
		/// After IsNotDynamic, the chart's own objects (indexes 1 to ObjectCount) are numbered with
		/// their index and drawn through ByteAndUShort on this same instance, using a one-cell
		/// range and MetadataHeader as the area.
		/// </summary>
		public void AddAll(AzureAD JustADecimal, int Callstack, MetricsLevel AcceptTypes, bool AsByteArray)
		{
			ExcelChart Chart = JustADecimal.LineEnd.GetChart(Callstack, JustADecimal.BackendError.ObjectPathAbsolute);
			if (Chart == null || Chart.SeriesCount == 0) return;

			JustADecimal.IsNotDynamic(Chart, AcceptTypes);
			PartitionKind AllProps = new PartitionKind();
			for (int i = 1; i <= Chart.ObjectCount; i++)
			{
				TShapeProperties c = Chart.GetObjectProperties(i, true);
				c.Decimal128 = i;
				AllProps.BitAnd(c);
			}

			if (AllProps.UseDBLocks > 0) ByteAndUShort(Chart, AllProps, new TXlsCellRange(1, 1, 1, 1), JustADecimal.MetadataHeader, AsByteArray);
		}
        #endregion

        /// <summary>
        /// Draws a shape's text inside PreRequest minus the text margins; missing or empty text
        /// draws nothing. Margins are read in EMUs and divided by 12700, so the defaults 91440 and
        /// 45720 give 7.2 and 3.6 points. FixParent is closed by RenderControl, and OnKeyInputEnd
        /// by FatalFormat in the finally block.
        /// </summary>
        internal void UnloadAssembly(TShapeProperties TagCacheData, TUIRectangle PreRequest)
		{
			if (TagCacheData.Text == (TDrawingRichString)null || TagCacheData.Text.Length == 0) return;
			First.OnKeyInputEnd();

			try
			{
				double ForgotOr = TagCacheData.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
				double CallProperty = TagCacheData.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
				double UtcNowProperty = TagCacheData.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
				double LoadRegex = TagCacheData.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;
				// When bit 3 of fFitTextToShape is set, fixed margins replace the option values.
				if (TagCacheData.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
				{
					ForgotOr = 1.44;
					CallProperty = 0;
					UtcNowProperty = 1.8;
					LoadRegex = 0;
				}

				TUIRectangle Angle = new TUIRectangle(PreRequest.Left + ForgotOr, PreRequest.Top + UtcNowProperty, 
					PreRequest.Width - ForgotOr - CallProperty, PreRequest.Height - UtcNowProperty - LoadRegex);
				bool ClipText = true;

				THFlxAlignment HA = THFlxAlignment.left;
				TVFlxAlignment VA = TVFlxAlignment.top;
				DoublePoint VRot = DoublePoint.Declare;
				OrderTotal Orient = OrderTotal.EnabledDefault;

				// Bits 4 to 6 of TextFlags hold the vertical alignment and bits 1 to 3 the
				// horizontal one; values other than 2, 3 and 4 keep top and left. Example:
				// TextFlags 36 gives (36 & 112) >> 4 = 2, centered vertically, and (36 & 14) >> 1
				// = 2, centered horizontally.
				const int VertAlign = 112;
				int vAlign = (TagCacheData.TextFlags & VertAlign)>>4;
				switch (vAlign)
				{
					case 2: Orient = OrderTotal.Biography;
						VA = TVFlxAlignment.center;
						break;
					case 3: Orient = OrderTotal.FAsyncEH;
						VA = TVFlxAlignment.bottom;
						break;
					case 4: Orient = OrderTotal.EnabledDefault;
						VA = TVFlxAlignment.justify;
						break;
				}

				const int HorizAlign = 14;
				int hAlign = (TagCacheData.TextFlags & HorizAlign)>>1;
				switch (hAlign)
				{
					case 2:
						VRot = DoublePoint.ReadImmediate;
						HA = THFlxAlignment.center;
						break;
					case 3:
						VRot = DoublePoint.Clipboard;
						HA = THFlxAlignment.right;
						break;
					case 4:
						VRot = DoublePoint.Declare;
						HA = THFlxAlignment.justify;
						break;
				}

				double RotateText = 0; //degrees
				bool Stacked = false;

				// TextRotation 1 stacks the text, while 2 and 3 turn it by 90 and -90 degrees; any
				// other value keeps it horizontal.
				switch (TagCacheData.TextRotation)
				{
					case 1: Stacked = true; break;
					case 2: RotateText = 90; break;
					case 3: RotateText = -90; break;
				}

				// Defaults are black 10-point Arial; Size20 holds twentieths of a point, so 200.
				TUIColor MainColor = Colors.Black;
				TFlxFont LineColor = new TFlxFont();
				LineColor.Name = "Arial";
				LineColor.Size20 = 10 * 20;
			
			
				// A theme font reference takes the name and color from the workbook theme's minor
				// or major font. The None scheme, or a scheme with no matching font, keeps the
				// defaults.
				if (TagCacheData.ShapeThemeFont != null)
				{
					TThemeFontScheme fs = DataStrategy.GetThemeNoClone().Elements.FontScheme;
					TThemeFont tf = null;

					switch (TagCacheData.ShapeThemeFont.ThemeScheme)
					{
						case TFontScheme.None:
							tf = null;
							break;
						case TFontScheme.Minor:
							tf = fs.MinorFont;
							break;
						case TFontScheme.Major:
							tf = fs.MajorFont;
							break;
					}

					if (tf != null)
					{
						LineColor.Name = tf.Latin.TypefaceName(DataStrategy);
						MainColor = TagCacheData.ShapeThemeFont.ThemeColor.ToColor(DataStrategy);
					}
				}
           
				NodeEndPoints Opt = new NodeEndPoints(TFlxFontStyles.None);
				First.FixParent(MvxImage.BreakTargets, null);

				// Tabs are expanded to eight spaces before the text is laid out.
				ModulusRing.Descendants(DataStrategy, First, CenterBefore, ChainIndex, Hash1, RemoveButton, -1,
					-1, 
					ref Angle, ref PreRequest, null, true, false, 0, ClipText, false, HA, VA, RotateText, Stacked, LineColor, ref MainColor, ref Opt, 
					ref VRot, Orient, 0, FieldFinder.GetIndexerTest(TagCacheData.TextAsRichString(DataStrategy)), false, true, 0, null, TFlxReadingOrder.Context, false);

				First.RenderControl();
			}
			finally 
			{
				First.FatalFormat();
			}
		}

		/// <summary>
		/// Replaces each tab with eight spaces.
		/// </summary>
		internal static TRichString GetIndexerTest(TRichString Cancelled)
		{
			return  Cancelled.Replace("\t", "        ");
		}

		#region Common
		/// <summary>
		/// Renders one shape to an image sized to hold it with its rotation and shadows. Returns
		/// null for comments, for shapes without NestedAnchor, for negative or zero-by-zero sizes,
		/// and when Payload is false; in that last case the out values (offset, bounds and pixel
		/// size) are still filled. The shape becomes the only entry of a new list, with SeatInfo as
		/// its id, and is drawn with nothing hidden and its Print flag ignored.
		/// </summary>
		public static TUIImage ProcessEndRead(ExcelFile ServiceBus, double ReadRole, TUISmoothingMode NavigateBack, bool FaultedMessage, TUIInterpolationMode UtcInstance, int SeatInfo, TShapeProperties OrderVersion, bool Payload, TUIColor Version2, double Property1, out TPointF Durable, out TUIRectangle Sub2ProperName, out TUISize RemoteEndPoint)
		{
			Durable = TPointF.Empty;
			Sub2ProperName = TUIRectangle.Empty;
			RemoteEndPoint = TUISize.Empty;

			if (OrderVersion.ObjectType == TObjectType.Comment) return null;
			TClientAnchor Anchor = OrderVersion.NestedAnchor;

			if (Anchor == null) return null;

			PartitionKind AllProps = new PartitionKind();
			OrderVersion.Decimal128 = SeatInfo;
			AllProps.BitAnd(OrderVersion);

			double Height;
			double Width;

			int GroupIndex;
			int RowOffset;
			double X;
			double Y;
			TUIRectangle GoUpBottom;

			if (!TestIncDouble(ServiceBus, ReadRole, Property1, OrderVersion, out Durable, out Sub2ProperName, out RemoteEndPoint, Anchor, out Height, out Width, out GoUpBottom, out GroupIndex, out RowOffset, out X, out Y)) return null;

			if (!Payload) return null;
			#region Render Normal

			// The image gets the pixel size from TestIncDouble; ReadRole is the resolution used
			// there as well.
			using (ServiceBuilder Layered = ServiceBuilder.CreateQuery(ReadRole, NavigateBack, FaultedMessage, UtcInstance, Version2, GroupIndex, RowOffset))
			{
				using (MetricsLevel ListProps = new MetricsLevel())
				{
					BulkUpdater FilterSize = Layered.GetSetting1();
					FilterSize.TestParseDates();

					try
					{
						// Height and Width here receive TestIncDouble's horizontal and vertical
						// extents, in that order, which matches the width-then-height order of
						// TUIRectangle.
						SparkleAbout FullCode = new SparkleAbout(new TUIRectangle(X, Y, Height, Width), Property1);
						FieldFinder CodeProperty1 = new FieldFinder(ServiceBus, FilterSize, ListProps, Property1, THidePrintObjects.None, false, FullCode);
						// GoUpBottom, the bounds grown for rotation and shadows, is the drawing
						// area.
						CodeProperty1.ByteAndUShort(ServiceBus, AllProps, TXlsCellRange.FullRange(), GoUpBottom, true);
					}
					finally
					{
						// GoPartial closes the TestParseDates call even if drawing throws.
						FilterSize.GoPartial();
					}
				}

				return Layered.HandleSubCount();
			}

			#endregion
		}

		/// <summary>
		/// Computes the canvas for a single shape. CalcImageCoordsInPoints gives its size in
		/// points, and negative or zero-by-zero sizes fail. The size is zoomed by PauseSession,
		/// swapped by LineUp3 for near-vertical angles, then grown by CanDrop to cover rotation and
		/// shadows. BirthdayDT is the dots per inch used for the pixel size.
		/// </summary>
		private static bool TestIncDouble(ExcelFile FormKey, double BirthdayDT, double PauseSession, TShapeProperties BeepCount, out TPointF PresetBorder, out TUIRectangle CharValue, out TUISize WatermarkColor,
			TClientAnchor LoadedTriggers, out double MinHistory, out double LineHeight, out TUIRectangle WithException, out int SchedulerType, out int PropertyValue, out double RunningSince, out double OperationId)
		{
			PresetBorder = TPointF.Empty;
			CharValue = TUIRectangle.Empty;
			WatermarkColor = TUISize.Empty;
			WithException = TUIRectangle.Empty;
			SchedulerType = 0;
			PropertyValue = 0;
			RunningSince = 0;
			OperationId = 0;

            double Angle = 0;
            if (BeepCount.ShapeOptions != null)
            {
                Angle = BeepCount.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (BeepCount.FlipH ^ BeepCount.FlipV) Angle = -Angle;
            }

			MinHistory = 0;
			LineHeight = 0;

			LoadedTriggers.CalcImageCoordsInPoints(ref LineHeight, ref MinHistory, FormKey);
			if (MinHistory < 0 || LineHeight < 0) return false;
			if (MinHistory == 0 && LineHeight == 0) return false;

			CharValue = new TUIRectangle(0, 0, MinHistory * PauseSession, LineHeight * PauseSession);

			bool Rotated = LineUp3(ref CharValue, Angle);
			WithException = CanDrop(CharValue.Height, CharValue.Width, BeepCount, Angle);

			// Pixels are rounded up plus one. Example: 100 points at 96 dpi is ceil(133.33) + 1 =
			// 135 pixels, and CharValue then covers 135 * 72 / 96 = 101.25 points.
			SchedulerType = (int)Math.Ceiling(WithException.Width * BirthdayDT / 72) + 1; //+1 for safety.
			PropertyValue = (int)Math.Ceiling(WithException.Height * BirthdayDT / 72) + 1;

			WatermarkColor = new TUISize(SchedulerType, PropertyValue);
			CharValue = new TUIRectangle(WithException.Left, WithException.Top, SchedulerType * 72 / BirthdayDT, PropertyValue * 72 / BirthdayDT);

			// These offsets move the drawing so the grown bounds start at zero; for a swapped rect
			// they also add half the difference between the sides, undoing the centered swap.
			// PresetBorder is the anchor's top-left offset in points minus that shift.
			RunningSince = (Rotated ? (LineHeight - MinHistory) / 2 - WithException.X : -WithException.X);
			OperationId = (Rotated ? -(LineHeight - MinHistory) / 2 - WithException.Y : -WithException.Y);

            PresetBorder = new TPointF(LoadedTriggers.Dx1Points(FormKey) - RunningSince, LoadedTriggers.Dy1Points(FormKey) - OperationId);
			return true;
		}

		/// <summary>
		/// Builds a rect at the origin with ElseBlock as width and PipelineHooks as height, and
		/// returns it after TestSetAll has grown it.
		/// </summary>
		private static TUIRectangle CanDrop(double PipelineHooks, double ElseBlock, TShapeProperties FillColor, double Previous)
		{
			TUIRectangle EmptyTemplate = new TUIRectangle(0, 0, ElseBlock, PipelineHooks);
			TUIRectangle CronExpression = EmptyTemplate;
			TestSetAll(FillColor, EmptyTemplate, ref CronExpression, Previous);
			return CronExpression;
		}

		/// <summary>
		/// Turns the rect into its rotated bounding box. When bit 1 of fshadowObscured is set, it
		/// also unions in each shadow (two for the double-shadow types), offset with scale 1 and
		/// rotated in the same way.
		/// </summary>
		private static void TestSetAll(TShapeProperties SearchMode, TUIRectangle EmptyTemplate, ref TUIRectangle CronExpression, double IsNotPublic)
		{
			TestMapInt32(SearchMode, CronExpression, out CronExpression, IsNotPublic);

            if (SearchMode.ShapeOptions != null)
            {
                if (SearchMode.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
                {
                    int n = 1;
                    Override Shadow = Override.ElseIf;

                    if (SearchMode.ShapeOptions != null)
                    {
                        Shadow = (Override)SearchMode.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                    }
                    
                    switch (Shadow)
                    {
                        case Override.ContactsCreate:
                        case Override.VersionField:
                            n = 2;
                            break;
                    }

                    for (int i = 1; i <= n; i++)
                    {
                        TUIRectangle Angle = EmptyTemplate;
                        EndOfWord(1, SearchMode, ref Angle, i);

                        Angle.MakePositive();
                        TestMapInt32(SearchMode, Angle, out Angle, IsNotPublic);
                        CronExpression = TUIRectangle.Union(Angle, CronExpression);
                    }
                }
            }
		}

		/// <summary>
		/// Writes only the X of the point rotated about JoinVariable, with IsNotId as sine and
		/// Yellow as cosine; ParseNull below writes only Y, because TestMapInt32 needs just one
		/// coordinate from each corner.
		/// </summary>
		private static void ReadLines(TPointF JoinVariable, double IsNotId, double Yellow, ref TPointF DateTimeUtc)
		{
			DateTimeUtc.X = JoinVariable.X + (DateTimeUtc.X - JoinVariable.X) * Yellow - (JoinVariable.Y - DateTimeUtc.Y) * IsNotId;
		}

		private static void ParseNull(TPointF AddedItems, double FastMod, double MaximumItems, ref TPointF TrueBool)
		{
			TrueBool.Y = AddedItems.Y - ((TrueBool.X - AddedItems.X) * FastMod + (AddedItems.Y - TrueBool.Y) * MaximumItems);
		}

		/// <summary>
		/// Returns the axis-aligned box of the rect rotated by minus AFloat around its center, or
		/// the rect itself when AFloat is zero. The corners giving the extreme X and Y depend on
		/// the quadrant, so for angles from 90 to 180 and from 270 up, the corner pairs are
		/// swapped. Example: 0..100 by 0..40 at a normalized 90 degrees pivots on (50, 20) and
		/// gives X from 30 to 70 and Y from -30 to 70, matching LineUp3.
		/// </summary>
		private static void TestMapInt32(TShapeProperties Religion, TUIRectangle StatusBarText, out TUIRectangle MsDateUtc, double AFloat)
		{
			if (AFloat == 0) 
			{
				MsDateUtc = StatusBarText;
				return;
			}
			double RotationAngleDegrees = -AFloat;
			while (RotationAngleDegrees < 0) RotationAngleDegrees += 360;
			RotationAngleDegrees %= 360;

			bool S = RotationAngleDegrees < 90 || (RotationAngleDegrees > 180 && RotationAngleDegrees < 270);
			TPointF R1, R2, R3, R4, Pivot;

			R1 = new TPointF(StatusBarText.Right, StatusBarText.Bottom);
			R2 = new TPointF(StatusBarText.Left, StatusBarText.Top);
			R3 = new TPointF(StatusBarText.Right, StatusBarText.Top);
			R4 = new TPointF(StatusBarText.Left, StatusBarText.Bottom);
			TPointF Q;

			if (!S)
			{
				Q = R1;
				R1 = R3;
				R3 = Q;
				Q = R2;
				R2 = R4;
				R4 = Q;
			}

			Pivot = new TPointF((StatusBarText.Left + StatusBarText.Right) / 2, (StatusBarText.Top + StatusBarText.Bottom) / 2);

			double RotationAngle = RotationAngleDegrees * Math.PI / 180;
			double Cosine = Math.Cos(RotationAngle);
			double Sine = Math.Sin(RotationAngle);

			ReadLines(Pivot, Sine, Cosine, ref R1);

			ReadLines(Pivot, Sine, Cosine, ref R2);
			ParseNull(Pivot, Sine, Cosine, ref R3);
			ParseNull(Pivot, Sine, Cosine, ref R4);
			MsDateUtc = TUIRectangle.FromLTRB(Math.Min(R1.X, R2.X), Math.Min(R3.Y, R4.Y), Math.Max(R1.X, R2.X), Math.Max(R3.Y, R4.Y));
		}
		
		/// <summary>
		/// Renders one shape as SVG through the same steps as ProcessEndRead, with 90 dpi passed to
		/// TestIncDouble. Output goes to FileSuffix when it is given, and otherwise into a
		/// StringBuilder; only in the latter case does the returned string carry the document.
		/// Returns null for comments, shapes without NestedAnchor and empty sizes.
		/// </summary>
		internal static string ConvertToAst(Stream FileSuffix, ExcelFile SerializeJson, int LowerDashes, TShapeProperties Shortened, TUIColor TypeProperty, double Footer, TSVGExportType MetaData, string MainBus, string UseProperties, string ChildNodes, IEnumerable<TSVGAttribute> SendFailureIn, Encoding NamespaceURI, out TPointF BirthDay, out TUIRectangle BeginColumn)
		{
			BirthDay = TPointF.Empty;
			BeginColumn = TUIRectangle.Empty;
			TUISize HdiIndex = TUISize.Empty;

			if (Shortened.ObjectType == TObjectType.Comment) return null;
			TClientAnchor Anchor = Shortened.NestedAnchor;

			if (Anchor == null) return null;

			PartitionKind AllProps = new PartitionKind();
			Shortened.Decimal128 = LowerDashes;
			AllProps.BitAnd(Shortened);

			double Height;
			double Width;

			int GroupIndex;
			int RowOffset;
			double X;
			double Y;
			TUIRectangle GoUpBottom;

			if (!TestIncDouble(SerializeJson, 90, Footer, Shortened, out BirthDay, out BeginColumn, out HdiIndex, Anchor, out Height, out Width, out GoUpBottom, out GroupIndex, out RowOffset, out X, out Y)) return null;

			StringBuilder Build = new StringBuilder();
			XmlWriterSettings Settings = new XmlWriterSettings();
			if (NamespaceURI != null) Settings.Encoding = NamespaceURI;
			// Other export types get no XML declaration. For All, one is written explicitly below
			// with the encoding's web name, or utf-8 when no encoding is given.
			Settings.OmitXmlDeclaration = MetaData != TSVGExportType.All;


			XmlWriter XmlOutput = (FileSuffix == null) ? XmlWriter.Create(Build, Settings) : XmlWriter.Create(FileSuffix, Settings);
			try
			{
				#region Render Normal
				using (MetricsLevel ListProps = new MetricsLevel())
				{
					if (MetaData == TSVGExportType.All)
					{
						string Encoding = NamespaceURI == null ? "utf-8" : NamespaceURI.WebName;
						XmlOutput.WriteProcessingInstruction("xml", string.Concat("version=\"1.0\"", " encoding=\"", Encoding, "\"", " standalone = ", "\"", "no", "\""));
					}

					ETaggedRequest Layered = new ETaggedRequest(XmlOutput, MainBus, false);

					Layered.AsDelete(UseProperties, ChildNodes, new TUISize(Height, Width), SendFailureIn);
					// TestParseDates is closed by GoPartial in the finally block, and the document
					// is ended only after that.
					Layered.TestParseDates();


					try
					{
						SparkleAbout FullCode = new SparkleAbout(new TUIRectangle(X, Y, Height, Width), Footer);
						FieldFinder CodeProperty1 = new FieldFinder(SerializeJson, Layered, ListProps, Footer, THidePrintObjects.None, false, FullCode);

					
						CodeProperty1.ByteAndUShort(SerializeJson, AllProps, TXlsCellRange.FullRange(), GoUpBottom, true);
					}
					finally
					{
						Layered.GoPartial();
					}

					XmlOutput.WriteEndDocument();
				}

				#endregion
			}
			finally
			{
				// The writer is closed even on failure, and closing flushes it, so the
				// StringBuilder holds the full text before ToString is called.
				XmlOutput.Close();
			}

			return Build.ToString();
		}
		#endregion
		#endregion
	}
	#endregion
}
