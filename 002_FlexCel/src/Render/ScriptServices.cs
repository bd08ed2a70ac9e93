/*
 * Draws the drawing objects of a sheet or chart onto a TypedArraySeq drawing surface: preset and
 * custom shapes, shadows, text, hyperlink areas, form controls and embedded charts. It also
 * exports a single shape as an image or as SVG. ExpectAllNodes walks an object list and runs
 * GetStackDepth for each visible, non-comment object that prints (or for every visible one when
 * detectHTML is set), in a clipping pass, one or two shadow passes and a main pass. GetStackDepth
 * places the shape from its anchor, opens a rotation layer, dispatches on shape type to
 * EventQuery, recurses into group children and draws the text with TestIfContext. Embedded charts
 * re-enter ExpectAllNodes through TestConcat, and GetFieldProps and ScheduleJob size the output
 * with Constructors before driving the same path with a one-item list. Layers opened on the
 * surface are mostly closed in finally blocks, so any added drawing step must keep open and close
 * calls paired.
 */
using FlexCel.Core;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System;
using System.IO;

namespace FlexCel.Render
{
	internal class ScriptServices 
	{
        /// <summary>
        /// Workbook that supplies the charts, theme fonts and rich text that the renderers read.
        /// </summary>
        private ExcelFile xls;

        /// <summary>
        /// Drawing surface that receives all drawing output. In the static entry points it is the
        /// image engine's surface or the SVG writer.
        /// </summary>
        private TypedArraySeq tmpRg;            
        /// <summary>
        /// Passed unchanged to the chart body, the form controls and the text renderer.
        /// </summary>
        private ParseMode operation;

        /// <summary>
        /// Multiplier handed to the shadow offsets and to every shape renderer. The static entry
        /// points pass the export scale here.
        /// </summary>
        private double resolution;
        /// <summary>
        /// Only two flags are tested here: Images turns off all object output, and Hyperlynks turns
        /// off hyperlink areas.
        /// </summary>
        private THidePrintObjects hidePrintObjects;
        /// <summary>
        /// Passed on to list, combo, spinner and scroll bar rendering and to the text renderer.
        /// </summary>
        private bool keepMetafiles;
        /// <summary>
        /// Turns a cell anchor into page coordinates in UpdateDataFrom and is handed on to controls
        /// and text. The static entry points supply a VisualStates built from the margins and the
        /// scale.
        /// </summary>
        private StreamConsumer exportTimer;
        internal const double DoneEvent = 5;
		#region WritingProps

		/// <summary>
		/// Stores the settings only. Nothing is drawn until ExpectAllNodes is called.
		/// </summary>
		internal ScriptServices(ExcelFile xls, TypedArraySeq tmpRg, ParseMode operation, double resolution, THidePrintObjects hidePrintObjects, bool keepMetafiles, StreamConsumer exportTimer)
		{
            this.xls = xls;

            this.tmpRg = tmpRg;
            this.operation = operation;

            this.resolution = resolution;
            this.hidePrintObjects = hidePrintObjects;
            this.keepMetafiles = keepMetafiles;
            this.exportTimer = exportTimer;
		}
		#endregion

		#region Anchors
        /// <summary>
        /// Normalizes rotation to [0, 360). For angles in 45–135 or 225–315 it swaps width and
        /// height about the same center, so the box, once drawn rotated, covers the original area,
        /// and it returns whether it swapped. Example: X=0, Y=0, W=100, H=20 at 90 has center (50,
        /// 10) and becomes X=40, Y=-40, W=20, H=100.
        /// </summary>
        private static bool AddLink(ref TUIRectangle anchor, double rotation)
        {
            // The loop lifts negative angles and the modulo folds large positive ones. Example:
            // -450 becomes -90, then 270, which also swaps.
            while (rotation < 0) 
                rotation += 360;
            rotation %= 360;

            if (rotation >= 45 && rotation < 135 || rotation >= 225 && rotation < 315)
            {
                double x = anchor.X + anchor.Width / 2;
                double y = anchor.Y + anchor.Height / 2;
                double w = anchor.Width / 2;
                double h = anchor.Height / 2;

                anchor.X = x - h;
                anchor.Y = y - w;

                double temp = anchor.Width;
                anchor.Width = anchor.Height;
                anchor.Height = temp;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Computes where a top-level shape lands on the page. It returns false, leaving dest empty
        /// so nothing is drawn, when a cell anchor lies wholly outside cellRange; chart-coordinate
        /// anchors are never rejected. After the base rectangle is found, the child anchor
        /// fractions and then the AddLink rotation swap are applied, in that order.
        /// </summary>
        private bool UpdateDataFrom(TClientAnchor sourceAnchor, TXlsCellRange cellRange, TUIRectangle pageRect, double rotation, out TUIRectangle dest)
        {
            dest = TUIRectangle.Empty;
            TClientAnchor anchor = sourceAnchor;
            if (anchor.ChartCoords)
            {
                // Chart coordinates run from 0 to 4000 across the page rectangle, inset by 5
                // points on each side. Example: Left 0, Width 410 and Col1 2000 give 5 + 400 *
                // 2000 / 4000 = 205.
                dest = TUIRectangle.FromLTRB(pageRect.Left + 5 + (pageRect.Width - 10) * anchor.Col1 / 4000.0,
                    pageRect.Top + 5 + (pageRect.Height - 10) * anchor.Row1 / 4000.0,
                    pageRect.Left + 5 + (pageRect.Width - 10) * anchor.Col2 / 4000.0,
                    pageRect.Top + 5 + (pageRect.Height - 10) * anchor.Row2 / 4000.0);
            }
            else
            {
                // The anchor starts to the right of or below the range, so the shape is not
                // visible.
                if (anchor.Col1 > cellRange.Right || anchor.Row1 > cellRange.Bottom)
                    return false;

                // The anchor ends to the left of or above the range, so the shape is not visible.
                if (anchor.Col2 < cellRange.Left || anchor.Row2 < cellRange.Top)
                    return false;

                // exportTimer converts the cell-based anchor into page coordinates.
                dest = exportTimer.IsValueClass(cellRange, pageRect, anchor);
            }

            AdjustWithChildAnchor(sourceAnchor, ref dest);
            AddLink(ref dest, rotation);
            return true;
        }

        /// <summary>
        /// Narrows dest to the sub-rectangle given by the child anchor, whose Dx/Dy values are
        /// fractions of dest's width and height; without a child anchor dest is unchanged. Example:
        /// dest (0, 0, 200, 100) with Dx1 0.25, Dx2 0.75, Dy1 0 and Dy2 0.5 becomes (50, 0, 100,
        /// 50).
        /// </summary>
        private static void AdjustWithChildAnchor(TClientAnchor anchor, ref TUIRectangle dest)
        {
            if (anchor.ChildAnchor != null)
            {
                double dx1 = anchor.ChildAnchor.Dx1;
                double dy1 = anchor.ChildAnchor.Dy1;
                double dx2 = anchor.ChildAnchor.Dx2;
                double dy2 = anchor.ChildAnchor.Dy2;

                // Width and height are read before X and Y move, because the new size is based on
                // the old size.
                double w = dest.Width;
                double h = dest.Height;

                dest.X = dest.Left + w * dx1;
                dest.Y = dest.Top + h * dy1;
                dest.Width = w * (dx2 - dx1);
                dest.Height = h * (dy2 - dy1);
            }
        }
		#endregion

		#region ExportChart
        /// <summary>
        /// Draws each object in objInfo in list order. zOrder comes from TimerDisabled, which
        /// callers set before adding the object. With Images hidden nothing at all is drawn,
        /// including text and links, and detectHTML lets non-printing objects through as well.
        /// </summary>
        public void ExpectAllNodes(IEmbeddedObjects target, CurvesData objInfo, TXlsCellRange cellRange, TUIRectangle pageRect, bool detectHTML)
        {
            if ((hidePrintObjects & THidePrintObjects.Images) != 0) return;

            // ButtonText is the object count, and the indexer is zero-based.
            for (int tc = 0; tc < objInfo.ButtonText; tc++)
            {
                TShapeProperties so = objInfo[tc];
                int zOrder = so.TimerDisabled;

                if (!so.Print && !detectHTML) continue;
                if (!so.Visible) continue;
                if (so.ObjectType == TObjectType.Comment) continue;

                // Opens a group on the surface, tagged with the object kind and its alternate
                // text. TryGetRecord at the end of the loop body closes it.
                tmpRg.TestColumns(TimeWritten(so.ObjectType), so.GetAlternateText());
                bool needsEndLayer = false;
                bool needsEndLayer2 = false;
                
                try
                {
                    // Clipping pass. With Exclude clipping, GetStackDepth draws the shape only
                    // when its fshadowObscured bits allow it, and it sets needsEndLayer when it
                    // opens a layer.
                    AddressOne state = new AddressOne(PanoramaGroup.IsExplicitImpl, 1);
                    GetStackDepth(target, zOrder, so, cellRange, pageRect, state, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref needsEndLayer, detectHTML, false);
                    // The same state object is reused for the shadow passes. The Controller values
                    // below choose which offset DeleteIfExists applies: 2 selects the second
                    // shadow offset, 1 the first.
                    state.NormalCaret = PanoramaGroup.IdDictionary;

                    UriSerializer mt = UriSerializer.IndentChars;
                    // The shadow type comes from the shape options. Shapes without options keep
                    // IndentChars and get a single shadow pass.
                    if (so.ShapeOptions != null)
                        mt = (UriSerializer)(int)so.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                    // MimeTypes and UIntLogTable are the two-shadow types. The second shadow is
                    // drawn first, so the first one lands on top of it.
                    if (mt == UriSerializer.MimeTypes || mt == UriSerializer.UIntLogTable)
                    {
                        state.Controller = 2;
                        GetStackDepth(target, zOrder, so, cellRange, pageRect, state, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEndLayer2, detectHTML, false);
                    }

                    state.Controller = 1;
                    GetStackDepth(target, zOrder, so, cellRange, pageRect, state, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEndLayer2, detectHTML, false);
                }
                finally
                {
                    // Closes the layer opened by the clipping pass, even when drawing throws.
                    if (needsEndLayer) tmpRg.TypeChar();
                }
                bool exportLinks = ((hidePrintObjects & THidePrintObjects.Hyperlynks) == 0);

                // Main pass, using a fresh state in CachedReads mode. It draws the shape itself,
                // its children, its text and, unless hyperlinks are hidden, its link areas. It
                // runs after the shadow passes, so the shape covers its shadows.
                GetStackDepth(target, zOrder, so, cellRange, pageRect, new AddressOne(PanoramaGroup.CachedReads, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref needsEndLayer2, detectHTML, exportLinks);

                tmpRg.TryGetRecord();
            }
        }

        /// <summary>
        /// Charts get the CacheControl group kind and every other object gets Dissoc.
        /// </summary>
        private ParentModel TimeWritten(TObjectType modelName)
        {
            switch (modelName)
			{
                case TObjectType.Chart:
					return ParentModel.CacheControl;

				default:
					return ParentModel.Dissoc;
			}
        }

        /// <summary>
        /// Works out a shape's rectangle and rotation. Rotation is the 16.16 Rotation option,
        /// negated when exactly one of FlipH and FlipV is set. needsOffset reports whether the
        /// shape could be placed: it is false with no anchor or when UpdateDataFrom rejects the
        /// anchor. startLayer is set only for a placed shape with non-zero rotation.
        /// </summary>
        private void NestedPointers(TXlsCellRange cellRange, TUIRectangle pageSize, TShapeProperties shp, TUIRectangle parentPgRect, bool secondChild, 
            out TUIRectangle dest, out double rotation, out bool needsOffset, out bool startLayer)
        {
            startLayer = false;
            dest = new TUIRectangle();
            rotation = 0;

            if (shp.ShapeOptions != null)
            {
                rotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shp.FlipH ^ shp.FlipV) rotation = -rotation;
            }

            needsOffset = false;

            if (shp.Anchor != null)
            {
                // Children of a group frame are placed inside parentPgRect rather than against the
                // cells, and always count as placed.
                if (secondChild)
                {
                    needsOffset = true;
                    dest = parentPgRect;
                    AdjustWithChildAnchor(shp.Anchor, ref dest);
                    AddLink(ref dest, rotation);
                }
                else
                    needsOffset = UpdateDataFrom(shp.Anchor, cellRange, pageSize, rotation, out dest);
            }

            if (rotation != 0 && needsOffset) startLayer = true;
        }

        /// <summary>
        /// Opens a rotation layer: it pushes the surface state and rotates by -rotation about the
        /// center of dest. Callers pair it with tmpRg.WithProfile in a finally block.
        /// </summary>
        private void ShortAndInt(TUIRectangle dest, double rotation)
        {
            tmpRg.PopOnBigWorks();
            tmpRg.GetHRESULT((dest.Left + dest.Right) / 2, (dest.Top + dest.Bottom) / 2, -rotation);
        }

        /// <summary>
        /// Maps the four corners of dest through the surface's current transform and returns their
        /// bounding box, so a link area covers a rotated shape in output coordinates. Example: a
        /// 100×20 box under a 90° rotation about its center comes back as 20×100.
        /// </summary>
        private static TUIRectangle RuleSet(TUIRectangle dest, TypedArraySeq tmpRg)
        {
            TPointF p1 = tmpRg.WithResolver(new TPointF(dest.Left, dest.Top));
            TPointF p2 = tmpRg.WithResolver(new TPointF(dest.Right, dest.Top));

            TPointF p3 = tmpRg.WithResolver(new TPointF(dest.Left, dest.Bottom));
            TPointF p4 = tmpRg.WithResolver(new TPointF(dest.Right, dest.Bottom));

            double minX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double maxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);

            double minY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double maxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Moves dest to where shadow number i is drawn. Offsets are stored at 12700 units per
        /// point and multiplied by ppi; with ppi 1 the result is in points, so the default 25400
        /// moves the shadow 2 points right and down. For two-shadow types, i = 2 reads the second
        /// offsets, which default to the first offsets negated.
        /// </summary>
        internal static void DeleteIfExists(double ppi, TShapeProperties so, ref TUIRectangle dest, int i)
        {
            UriSerializer mt = (UriSerializer)(int)so.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

            int offX = (int)so.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int offY = (int)so.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            if (i == 2)
            {
                if (mt == UriSerializer.MimeTypes || mt == UriSerializer.UIntLogTable)
                {
                    offX = (int)so.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offX);
                    offY = (int)so.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offY);
                }
            }

            switch (mt)
            {
                // WasIdle shadows are also scaled by the 16.16 scale options. When an origin
                // option is not -0.5, the shadow is shifted by the size lost to scaling. Example:
                // width 100, scale 0.5, origin 0 and offset 0 give x += 50 and a new width of 50.
                case UriSerializer.WasIdle:
                    {
                        double scX = so.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                        double scY = so.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

                        double x = offX / 12700.0 * ppi;
                        double y = offY / 12700.0 * ppi;

                        double origX = so.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
                        if (origX != -0.5)
                            x += dest.Width * (1 - scX);

                        double origY = so.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
                        if (origY != -0.5)
                            y += dest.Height * (1 - scY);

                        dest.X += x;
                        dest.Y += y;
                        dest.Width *= scX;
                        dest.Height *= scY;
                        break;
                    }

                // Other shadow types are only moved and keep their size.
                default:
                    dest.X += offX / 12700.0 * ppi;
                    dest.Y += offY / 12700.0 * ppi;
                    break;
            }
        }

		/// <summary>
		/// Draws one shape and its group children for a single pass. state.NormalCaret selects the
		/// pass: CachedReads is the main pass, any other value is a clipping or shadow pass, and
		/// state.Controller picks the shadow offset. startLayer2 is shared with the caller and
		/// across the recursion, so each flag opens at most one clipping layer, which the caller
		/// closes. Children reuse the same state, so a change made for a parent carries on to them.
		/// </summary>
		private void GetStackDepth(IEmbeddedObjects target, int zOrder, TShapeProperties so, TXlsCellRange cellRange, TUIRectangle pageRect, 
            AddressOne state, TClippingStyle childClipping, TUIRectangle parentPgRect, bool secondChild, ref bool startLayer2, bool detectHTML, bool exportLinks)
        {
            TUIRectangle dest = new TUIRectangle(0,0,0,0);
            TUIRectangle dest2;
            bool anchorOk = false;
            double rotationShape = 0;
            bool startLayer = false;
            bool shouldDraw = true;
            // The anchor is computed on the main pass, and on other passes only when bit 1 of
            // fshadowObscured is set. Otherwise anchorOk stays false: the shape itself is skipped,
            // but its children are still visited.
            if (state.NormalCaret == PanoramaGroup.CachedReads || (so.ShapeOptions != null && so.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
                NestedPointers(cellRange, pageRect, so, parentPgRect, secondChild, out dest, out rotationShape, out anchorOk, out startLayer);

            if (anchorOk && state.NormalCaret != PanoramaGroup.CachedReads)
            {
                // Only the shadow passes, which use no clipping, shift the rectangle. The Exclude
                // pass keeps the shape at its own position.
                if (childClipping == TClippingStyle.None)
                    DeleteIfExists(resolution, so, ref dest, state.Controller);

                // Bit 0 of the same option switches the shared state to IsExplicitImpl for the
                // rest of that state's use. Without the bit, the Exclude pass draws nothing for
                // this shape.
                if (so.ShapeOptions != null && IsSome(so))
                    state.NormalCaret = PanoramaGroup.IsExplicitImpl;
                else
                    shouldDraw = childClipping == TClippingStyle.None;
            }

            // The rotation layer wraps the drawing, the children and any text that rotates with
            // the shape. The outer finally closes it.
            if (startLayer) ShortAndInt(dest, rotationShape);

            // dest2 is the text rectangle. It stays equal to the shape rectangle unless a renderer
            // returns an inner one.
            dest2 = dest;

            try
            {
                if (anchorOk)
                {
                    if (shouldDraw)
                    {
                        // Opens the clipping layer once per startLayer2 flag; the caller ends it.
                        if (!startLayer2 && childClipping != TClippingStyle.None)
                        {
                            startLayer2 = true;
                            tmpRg.AssertMapCore();
                        }

                        // Shape types from TextPlainText through TextCanDown are drawn by
                        // CV_special2 and then still go through the normal dispatch below.
                        if (so.ShapeType >= TShapeType.TextPlainText && so.ShapeType <= TShapeType.TextCanDown)
                            new CV_special2(tmpRg, xls, so, state, dest, resolution, childClipping).GDCTest1();

                        // Shapes that carry ShouldReset data are drawn from that data by
                        // GuessFileType. Pictures and host controls are the exception and always
                        // use the type dispatch.
                        if (so.ShapeType != TShapeType.PictureFrame && so.ShapeType != TShapeType.HostControl && so.ShouldReset != null)
                        {
                            dest2 = new GuessFileType(tmpRg, xls, so, state, dest, resolution, childClipping).ForProperty();
                        }
                        else
                        {
                            BuildCookie(target, zOrder, so, state, childClipping, detectHTML, ref dest, ref dest2);
                        }

		                // Link areas are added only on the main pass and only when the caller
		                // asked for links.
		                if (exportLinks && state.NormalCaret == PanoramaGroup.CachedReads && so.ShapeOptions != null)
		                {
		                    THyperLink hl = so.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
		                    if (hl != null)
		                    {
		                        // Uses the transformed bounding box, because the surface may be
		                        // inside a rotation layer.
		                        TUIRectangle hr = RuleSet(dest, tmpRg);
		                        // Links into the current workbook, and links with empty text, add
		                        // no area.
		                        if (hl.LinkType != THyperLinkType.CurrentWorkbook && hl.Text != null && hl.Text.Length > 0)
		                            tmpRg.RangeOfNumbers(hr.X, hr.Y, hr.Width, hr.Height, hl.Text);
		                    }
		                }
                    }
                }

                // Children(i) is one-based. When child 1 is NotPrimitive it defines the group
                // frame: its rectangle replaces parentPgRect, its rotation opens its own layer,
                // and later children are placed inside it. Child 1 is never drawn as a shape,
                // because the loop starts at 2.
                if (so.ChildrenCount > 0)
                {
                    bool startLayer3 = false;
                    bool anchorOk2 = false;
                    double rotationShape2 = 0;
                    try
                    {
                        if (so.ChildrenCount > 1 && so.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            // parentPgRect is read as the outer frame and then overwritten with
                            // the new one, so nested groups place their children relative to the
                            // nearest frame.
                            NestedPointers(cellRange, pageRect, so.Children(1), parentPgRect, secondChild, out  parentPgRect, out rotationShape2, out anchorOk2, out startLayer3);
                            if (startLayer3) ShortAndInt(parentPgRect, rotationShape2);
                            secondChild = true;
                        }

                        for (int i = 2; i <= so.ChildrenCount; i++)
                        {
                            TShapeProperties shp = so.Children(i);
                            // Each child recurses with the same state, clipping, frame and link
                            // settings.
                            GetStackDepth(target, zOrder, shp, cellRange, pageRect, state, childClipping, parentPgRect, secondChild, ref startLayer2, detectHTML, exportLinks);
                        }
                    }
                    finally
                    {
                        // Closes the group frame's rotation layer.
                        if (startLayer3) tmpRg.WithProfile();
                    }
                }

                // Text that rotates with the shape is drawn while the rotation layer is still
                // open.
                if (anchorOk && state.NormalCaret == PanoramaGroup.CachedReads && so.RotateTextWithShape)
                {
                    TestIfContext(so, dest2);
                }
            }
            finally
            {
                if (startLayer) tmpRg.WithProfile();
            }

            if (anchorOk && state.NormalCaret == PanoramaGroup.CachedReads && !so.RotateTextWithShape)
            {
                // Otherwise the text is drawn after the layer closes, so it stays upright inside
                // dest2.
                TestIfContext(so, dest2);
            }
        }

        /// <summary>
        /// Reads bit 0 of fshadowObscured. It is consulted only on clipping and shadow passes.
        /// </summary>
        private bool IsSome(TShapeProperties shp)
        {
            return shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        /// <summary>
        /// Wraps the shape in an EventQuery at pageRect, tries the first dispatch table and then
        /// the second. The chosen renderer may replace dest2 with the text rectangle.
        /// </summary>
        private void BuildCookie(IEmbeddedObjects target, int zOrder, TShapeProperties shp, AddressOne state, TClippingStyle childClipping, bool detectHTML, ref TUIRectangle pageRect, ref TUIRectangle dest2)
        {
            EventQuery ds = new EventQuery(tmpRg, xls, shp, state, pageRect, resolution, childClipping);
            if (TestEditBlue(target, ds, zOrder, detectHTML, ref dest2))
                return;

            PropertyValues(target, ds, zOrder, detectHTML, ref dest2);
        }

        /// <summary>
        /// First half of the preset-shape dispatch. It returns false for any type not listed, so
        /// PropertyValues can handle that type. Rectangle-like types and PictureFrame leave dest2
        /// as the shape rectangle; the other types set it from their renderer. Some renderers are
        /// shared, and the argument tells the variants apart: Parallelogram passes 5400 to Iterate
        /// and FlowChartInputOutput passes 4320.
        /// </summary>
        private bool TestEditBlue(IEmbeddedObjects target, EventQuery ds, int zOrder, bool detectHTML, ref TUIRectangle dest2)
        {
            switch (ds.ScanAndOrder)
            {
                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    ds.DoEvents();
                    break;
                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    dest2 = ds.TryDeleteIndex();
                    break;
                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    dest2 = ds.TryPeekAnyOf();
                    break;
                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    dest2 = ds.GetImageUrl();
                    break;
                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    dest2 = ds.SetWindowLong();
                    break;
                case TShapeType.RightTriangle:
                    dest2 = ds.OpenReadAsync();
                    break;
                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    dest2 = ds.WithCookie();
                    break;
                case TShapeType.Parallelogram:
                    dest2 = ds.Iterate(5400);
                    break;
                case TShapeType.Trapezoid:
                    dest2 = ds.MethodAttr(5400, false);
                    break;
                case TShapeType.Octagon:
                    dest2 = ds.TestWriteByte();
                    break;
                case TShapeType.Hexagon:
                    dest2 = ds.Unless(5400);
                    break;
                case TShapeType.Pentagon:
                    dest2 = ds.GetContent();
                    break;
                case TShapeType.Plus:
                    dest2 = ds.SetCulture();
                    break;
                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk:
                    dest2 = ds.IsPlural();
                    break;
                case TShapeType.Cube:
                    dest2 = ds.WriteUInt16();
                    break;
                case TShapeType.Bevel:
                    dest2 = ds.DummyEvent();
                    break;
                case TShapeType.FoldedCorner:
                    dest2 = ds.EndComment();
                    break;
                case TShapeType.SmileyFace:
                    dest2 = ds.BalanceRight();
                    break;
                case TShapeType.Donut:
                    dest2 = ds.AddBeforeSelf();
                    break;
                case TShapeType.NoSmoking:
                    dest2 = ds.IsBaseProperty();
                    break;
                case TShapeType.Heart:
                    dest2 = ds.ProcessBundles();
                    break;
                case TShapeType.LightningBolt:
                    dest2 = ds.TryAddArity();
                    break;
                case TShapeType.Arc:
                    dest2 = ds.ReadJavaScript();
                    break;
                case TShapeType.Plaque:
                    dest2 = ds.BitwiseOr();
                    break;
                case TShapeType.PictureFrame:
                    // Pictures are handed to the embedded-objects target together with their
                    // z-order.
                    ds.SerializeTest(target, zOrder);
                    break;
                case TShapeType.FlowChartInputOutput:
                    dest2 = ds.Iterate(4320);
                    break;
                case TShapeType.FlowChartManualOperation:
                    dest2 = ds.MethodAttr(4320, false);
                    break;
                case TShapeType.FlowChartPreparation:
                    dest2 = ds.Unless(4320);
                    break;
                case TShapeType.Sun:
                    dest2 = ds.ContainsNo();
                    break;
                case TShapeType.Moon:
                    dest2 = ds.SerializeList();
                    break;
                case TShapeType.BracketPair:
                    // Bracket pairs share the rounded-rectangle renderer.
                    dest2 = ds.TryDeleteIndex();
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Second half of the dispatch. Any type not matched here falls back to CreateField, so
        /// every shape that reaches this method gets a renderer.
        /// </summary>
        private void PropertyValues(IEmbeddedObjects target, EventQuery ds, int zOrder, bool detectHTML, ref TUIRectangle dest2)
        {
            switch (ds.ScanAndOrder)
            {
                case TShapeType.WedgeRectCallout:
                    dest2 = ds.InsertItemsAt(false);
                    break;
                case TShapeType.WedgeRRectCallout:
                    dest2 = ds.InsertItemsAt(true);
                    break;
                case TShapeType.WedgeEllipseCallout:
                    dest2 = ds.TryPeekAnyOf();
                    break;
                case TShapeType.Arrow:
                    dest2 = ds.AfterMap(false);
                    break;
                case TShapeType.LeftArrow:
                    dest2 = ds.AfterMap(true);
                    break;
                case TShapeType.UpArrow:
                    dest2 = ds.EmitMain(true);
                    break;
                case TShapeType.DownArrow:
                    dest2 = ds.EmitMain(false);
                    break;
                case TShapeType.LeftRightArrow:
                    dest2 = ds.InitializeTest();
                    break;
                case TShapeType.UpDownArrow:
                    dest2 = ds.ArrayShort();
                    break;
                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    dest2 = ds.StubAsset();
                    break;
                case TShapeType.NotchedRightArrow:
                    dest2 = ds.HasMarshalInfo();
                    break;
                case TShapeType.StripedRightArrow:
                    dest2 = ds.GetKeyMapping1();
                    break;
                case TShapeType.HomePlate:
                    dest2 = ds.GetLoggerTest();
                    break;
                case TShapeType.Chevron:
                    dest2 = ds.GetFoldingsAt();
                    break;
                case TShapeType.Seal4:
                    // Seals share VerifyCallback. The first argument grows with the point count,
                    // from 1 for Seal4 up to 8 for Seal32, and only Seal4 passes 8000 instead of
                    // 2800.
                    dest2 = ds.VerifyCallback(1, 8000);
                    break;
                case TShapeType.Seal8:
                    dest2 = ds.VerifyCallback(2, 2800);
                    break;
                case TShapeType.Seal16:
                    dest2 = ds.VerifyCallback(4, 2800);
                    break;
                case TShapeType.Seal24:
                    dest2 = ds.VerifyCallback(6, 2800);
                    break;
                case TShapeType.Seal32:
                    dest2 = ds.VerifyCallback(8, 2800);
                    break;
                case TShapeType.Star:
                    dest2 = ds.CreateColumns();
                    break;
                case TShapeType.IrregularSeal1:
                    dest2 = ds.CreateAction();
                    break;
                case TShapeType.IrregularSeal2:
                    dest2 = ds.TestSymbol();
                    break;
                case TShapeType.FlowChartTerminator:
                    dest2 = ds.SimpleEdit3();
                    break;
                case TShapeType.FlowChartManualInput:
                    dest2 = ds.ToMemberGetter();
                    break;
                case TShapeType.FlowChartPunchedCard:
                    dest2 = ds.TestContains();
                    break;
                case TShapeType.FlowChartSummingJunction:
                    dest2 = ds.CreateGet();
                    break;
                case TShapeType.FlowChartOr:
                    dest2 = ds.GenKeyword();
                    break;
                case TShapeType.FlowChartCollate:
                    dest2 = ds.InSearch1();
                    break;
                case TShapeType.FlowChartSort:
                    dest2 = ds.CreateAndMap();
                    break;
                case TShapeType.FlowChartMerge:
                    dest2 = ds.WriteGuidHeap();
                    break;
                case TShapeType.FlowChartOnlineStorage:
                    dest2 = ds.SlopesEqual();
                    break;
                case TShapeType.FlowChartDelay:
                    dest2 = ds.Extract();
                    break;
                case TShapeType.FlowChartOffpageConnector:
                    dest2 = ds.FormatCommas();
                    break;
                case TShapeType.FlowChartDisplay:
                    dest2 = ds.TrimGenId();
                    break;
                case TShapeType.FlowChartPredefinedProcess:
                    dest2 = ds.OnError();
                    break;
                case TShapeType.FlowChartInternalStorage:
                    dest2 = ds.FormatValue();
                    break;
                case TShapeType.HostControl:
                    // Form controls and embedded charts are routed by their object type.
                    dest2 = BindToObject(target, ds, zOrder, operation, detectHTML);
                    break;
                default:
                    dest2 = ds.CreateField();
                    break;
            }
        }

        /// <summary>
        /// Draws a host control according to its object type and returns its text rectangle. Every
        /// type except GroupBox and Chart first hands the object to target through SerializeTest.
        /// Combo, list, spinner and scroll bar also receive the parse mode, keepMetafiles and
        /// exportTimer.
        /// </summary>
        private TUIRectangle BindToObject(IEmbeddedObjects target, EventQuery ds, int zOrder, ParseMode operation, bool detectHTML)
        {
            switch (ds.NullableRole.ObjectType)
            {
                case TObjectType.Chart:
                    // Charts render their contents through TestConcat, which re-enters
                    // ExpectAllNodes.
                    TestConcat(new WackyPerson(ds), zOrder, operation, detectHTML);
                    return ds.HiddenProperty;

                case TObjectType.CheckBox:
                    ds.SerializeTest(target, zOrder); return ds.NormalizeCase(zOrder);

                case TObjectType.OptionButton:
                    ds.SerializeTest(target, zOrder);
                    return ds.AsInt64(zOrder);

                case TObjectType.GroupBox:
                    return ds.BalanceLeft(zOrder);

                case TObjectType.Button:
                    ds.SerializeTest(target, zOrder); return ds.TestAccess();

                case TObjectType.ComboBox:
                    ds.SerializeTest(target, zOrder);
                    return ds.AccessibleRule(zOrder, operation, keepMetafiles, exportTimer);

                case TObjectType.ListBox:
                    ds.SerializeTest(target, zOrder);
                    return ds.AddUnderscores(zOrder, operation, keepMetafiles, exportTimer);

                case TObjectType.Spinner:
                    ds.SerializeTest(target, zOrder);
                    return ds.InvokeCommand(zOrder, operation, keepMetafiles, exportTimer);

                case TObjectType.ScrollBar:
                    ds.SerializeTest(target, zOrder);
                    return ds.PostMessage(zOrder, operation, keepMetafiles, exportTimer);

                default:
                    ds.SerializeTest(target,zOrder); 
                    return ds.HiddenProperty;
            }
        }
        /// <summary>
        /// Fetches the chart at Index and draws its body with IsElseIf. It then collects the
        /// chart's own drawing objects into a new list and draws them through ExpectAllNodes, with
        /// the chart as target and its rectangle as the page. A missing chart, or one with no
        /// series, draws nothing.
        /// </summary>
        public void TestConcat(WackyPerson chartShape, int Index, ParseMode Resolver, bool detectHTML)
        {
            ExcelChart chart = chartShape.MouseDevice.GetChart(Index, chartShape.NullableRole.ObjectPathAbsolute);
            if (chart == null || chart.SeriesCount == 0)
                return;

            chartShape.IsElseIf(chart, Resolver);

            CurvesData objInfo = new CurvesData();
            for (int i = 1; i <= chart.ObjectCount; i++)
            {
                TShapeProperties so = chart.GetObjectProperties(i, true);
                // Each object's z-order becomes its one-based position in the chart.
                so.TimerDisabled = i;

                objInfo.UndoLast(so);
            }

            if (objInfo.ButtonText > 0)
                ExpectAllNodes(chart, objInfo, new TXlsCellRange(1, 1, 1, 1), chartShape.HiddenProperty, detectHTML);
        }
		#endregion

		#region ExportText
        /// <summary>
        /// Draws shp's text inside pageRect, between a layer opened here and closed in finally;
        /// missing or empty text draws nothing. Margins, alignment, rotation and font come from the
        /// shape options and TextFlags, and RecordedEvent.TerminatePacks does the layout.
        /// </summary>
        internal void TestIfContext(TShapeProperties shp, TUIRectangle pageRect)
        {
            if (shp.Text == null || shp.Text.Length == 0) return;
            
            tmpRg.AssertMapCore();
            try
            {
                // Inner margins are stored at 12700 units per point. The defaults are 91440, or
                // 7.2 points, left and right, and 45720, or 3.6 points, top and bottom.
                double left = shp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
                double right = shp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
                double top = shp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
                double bottom = shp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;

                // Bit 3 of fFitTextToShape replaces the margins with 1.44 points on the left, 1.8
                // points on the top and none on the right and bottom.
                if (shp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    left = 18 * 8 / 100.0;
                    right = 0;
                    top = 10 * 18 / 100.0;
                    bottom = 0;
                }

                // The text box is pageRect shrunk by the margins. Large margins can give it a
                // negative width or height.
                TUIRectangle pgR = new TUIRectangle(pageRect.Left + left, pageRect.Top + top,
                    pageRect.Width - left - right, pageRect.Height - top - bottom);

                bool wrapText = true;

                THFlxAlignment halign = THFlxAlignment.left;
                TVFlxAlignment valign = TVFlxAlignment.top;

                TraceLog procMerge = TraceLog.ILOnly;

                LineRange scrollIntoView = LineRange.Enabled;

                // Bits 4–6 of TextFlags hold the vertical alignment: 2 is center, 3 bottom, 4
                // justify, and any other value top. Example: TextFlags 36 gives (36 & 112) >> 4 =
                // 2, so center.
                int verticalAlign = (shp.TextFlags & 112) >> 4;
                switch (verticalAlign)
                {

                    case 2: scrollIntoView = LineRange.CbThunk;
                        valign = TVFlxAlignment.center;
                        break;

                    case 3: scrollIntoView = LineRange.PageDown;
                        valign = TVFlxAlignment.bottom;
                        break;

                    case 4: scrollIntoView = LineRange.Enabled;
                        valign = TVFlxAlignment.justify;
                        break;
                }


                // Bits 1–3 hold the horizontal alignment: 2 is center, 3 right, 4 justify, and any
                // other value left. With TextFlags 36, (36 & 14) >> 1 = 2, so center.
                int horizontalAlign = (shp.TextFlags & 14) >> 1;
                switch (horizontalAlign)
                {
                    case 2:
                        procMerge = TraceLog.HorzPadding;
                        halign = THFlxAlignment.center;
                        break;

                    case 3:
                        procMerge = TraceLog.NewAlias;
                        halign = THFlxAlignment.right;
                        break;

                    case 4:
                        procMerge = TraceLog.ILOnly;
                        halign = THFlxAlignment.justify;
                        break;
                }

                double rotateText = 0;
                bool useJustification = false;

                // TextRotation 1 turns on justification, 2 rotates the text 90 and 3 rotates it
                // -90. Other values leave the text unrotated.
                switch (shp.TextRotation)
                {
                    case 1:
                        useJustification = true;
                        break;
                        
                    case 2:
                        rotateText = 90;
                        break;

                    case 3:
                        rotateText = -90;
                        break;
                }

                TUIColor textColor = Colors.Black;

                // Fallback font, used when the shape has no usable theme font.
                TFlxFont defaultFont = new TFlxFont();
                defaultFont.Name = "Arial";
                defaultFont.Size20 = 200;

                // A theme font reference takes the Latin typeface of the workbook theme's minor or
                // major font, plus the theme color. Scheme None keeps the Arial default and black.
                if (shp.ShapeThemeFont != null)
                {
                    TThemeFontScheme tf = xls.GetThemeNoClone().Elements.FontScheme;

                    TThemeFont curFont = null;
                    switch (shp.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None: curFont = null; break;
                        case TFontScheme.Minor: curFont = tf.MinorFont; break;
                        case TFontScheme.Major: curFont = tf.MajorFont; break;
                    }
                    
                    if (curFont != null)
                    {
                        defaultFont.Name = curFont.Latin.TypefaceName(xls);
                        textColor = shp.ShapeThemeFont.ThemeColor.ToColor(xls);
                    }
                }

                ViewModel3 cache = new ViewModel3(TFlxFontStyles.None);
                // Opens a content group for the text; TryGetRecord closes it after layout.
                tmpRg.TestColumns(ParentModel.ContentBox, null);

                // pgR is the margin-reduced box and pageRect is the full shape box. Both are
                // passed by ref, and textColor, cache and procMerge may also be updated by the
                // call.
                RecordedEvent.TerminatePacks(xls, tmpRg, operation, resolution, keepMetafiles, exportTimer, -1, -1, ref pgR, ref pageRect, null, true, false, 0,
                    wrapText, false, halign, valign, rotateText, useJustification, defaultFont, ref textColor, ref cache,
                    ref procMerge, scrollIntoView, 0, DetokenizeUrl(shp.TextAsRichString(xls)), false, true, 0, null, TFlxReadingOrder.Context);

                tmpRg.TryGetRecord();
            }
            finally
            {
                // Closes the layer opened by AssertMapCore.
                tmpRg.TypeChar();
            }
        }

        /// <summary>
        /// Replaces each tab with eight spaces, so the text renderer lays tabs out as plain
        /// spacing.
        /// </summary>
        internal static TRichString DetokenizeUrl(TRichString rs)
        {
            return rs.Replace("\t", "        ");
        }
		#endregion

        #region "1. PUBLIC SHARED FUNCTIONS"
        /// <summary>
        /// Renders one shape, with its children, to an image at the given resolution. It returns
        /// null for comments, for shapes without an anchor, for anchors with no usable size, and
        /// when renderChildren is false. origin, origPageRect and pageSize are filled by
        /// Constructors before the renderChildren check, so callers get the measurements even when
        /// no image is produced.
        /// </summary>
        public static TUIImage GetFieldProps(ExcelFile xls, double resolution, TUISmoothingMode smoothingMode, bool keepMetafiles,
            TUIInterpolationMode interpolationMode, int sheet, TShapeProperties shp, bool renderChildren, TUIColor bgColor, double scale, out TPointF origin, out TUIRectangle origPageRect, out TUISize pageSize)
        {

            origin = TPointF.Empty;
            origPageRect = TUIRectangle.Empty;
            pageSize = TUISize.Empty;

            if (shp.ObjectType == TObjectType.Comment) return null;

            TClientAnchor anchor = shp.NestedAnchor;
            if (anchor == null) return null;

            CurvesData objInfo = new CurvesData();
			
            // The shape's z-order is set to sheet before it becomes the only list entry; this
            // changes the passed shape.
            shp.TimerDisabled = sheet;
            objInfo.UndoLast(shp);

            double activeWidth, activeHeight;
            int fileW, fileH;
            double leftMargin;
            double topMargin;
            TUIRectangle pageRect;

            if (!Constructors(xls, resolution, scale, shp, ref origin, ref origPageRect, ref pageSize, anchor, 
                out activeWidth, out activeHeight, out pageRect, out fileW, out fileH, out leftMargin, out topMargin))
                return null;

            if (!renderChildren)
                return null;

            // The image engine is sized fileW × fileH pixels, and its surface receives the
            // drawing.
            using (LevelsEffect eng = LevelsEffect.BoundLerp(resolution, smoothingMode, keepMetafiles, interpolationMode, bgColor, fileW, fileH))
            {
                using (ParseMode hidePrintObjects = new ParseMode())
                {
                    TypedArraySeq tmpRg = eng.GetTuple();
                    // TestOneSymbol starts output on the surface and WriteDOSHeader ends it in the
                    // finally. The image is fetched only after both have run.
                    tmpRg.TestOneSymbol();
                    try
                    {
                        // VisualStates gets the margin offsets, the unscaled shape size and the
                        // scale, and serves as exportTimer for placing cell anchors.
                        VisualStates reso = new VisualStates(new TUIRectangle(leftMargin, topMargin, activeWidth, activeHeight), scale);

                        // The scale is passed as the renderer's resolution, hidden objects are not
                        // filtered out and metafiles are not kept.
                        ScriptServices x = new ScriptServices(xls, tmpRg, hidePrintObjects, scale, THidePrintObjects.None, false, reso);
                        // detectHTML is true, so non-printing shapes are drawn as well.
                        x.ExpectAllNodes(xls, objInfo, TXlsCellRange.FullRange(), pageRect, true);
                    }
                    finally
                    {
                        tmpRg.WriteDOSHeader();
                    }
                }

                return eng.GetFiles();
            }
        }

        /// <summary>
        /// Measures a shape for single-shape export and returns false when the anchor size is
        /// negative or zero in both directions. On success, pageSize (origPageRect for callers)
        /// holds the bounding box of the rotated shape plus its shadows, snapped to whole pixels.
        /// imageSize holds the pixel size, and leftMargin/topMargin hold the shift that moves the
        /// box to the image's top-left corner.
        /// </summary>
        private static bool Constructors(ExcelFile xls, double resolution, double scale, TShapeProperties shp, ref TPointF origin, ref TUIRectangle pageSize, ref TUISize imageSize,
            TClientAnchor anchor, out double width, out double height, out TUIRectangle pageRectWithMargins, out int fileW, out int fileH, out double leftMargin, out double topMargin)
        {
            pageRectWithMargins = TUIRectangle.Empty;
            fileW = 0;
            fileH = 0;
            leftMargin = 0;
            topMargin = 0;

            double rotation = 0;
            if (shp.ShapeOptions != null)
            {
                rotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shp.FlipH ^ shp.FlipV) rotation = -rotation;
            }

            width = 0;
            height= 0;
            // Note the argument order: height comes before width.
            anchor.CalcImageCoordsInPoints(ref height, ref width, xls);

            // A size that is zero in only one direction is still accepted.
            if (width < 0 || height < 0) return false;
            if (width == 0 && height == 0) return false;

            pageSize = new TUIRectangle(0, 0, width * scale, height * scale);

            // Rotations near 90 or 270 swap the box's width and height about its center.
            bool rotated = AddLink(ref pageSize, rotation);

            // Grows the box for rotation and shadows, so its origin can become negative.
            pageRectWithMargins = ChangeType(pageSize.Height, pageSize.Width, shp, rotation);
            // The pixel size rounds up and adds one. Example: 144 points at 96 dpi gives 144 * 96
            // / 72 = 192, so 193 pixels.
            fileW = (int)Math.Ceiling(pageRectWithMargins.Width * resolution / 72) + 1;
            fileH = (int)Math.Ceiling(pageRectWithMargins.Height * resolution / 72) + 1;
            imageSize = new TUISize(fileW, fileH);

            // Widens the box to the whole-pixel size: 193 pixels at 96 dpi is 144.75 points.
            pageSize = new TUIRectangle(pageRectWithMargins.Left, pageRectWithMargins.Top, fileW * 72 / resolution, fileH * 72 / resolution);
            // The margins undo the box's negative origin. When AddLink swapped the box, half the
            // difference between the unscaled height and width is added on X and subtracted on Y.
            leftMargin = rotated ? (height - width) / 2 - pageRectWithMargins.X : -pageRectWithMargins.X;
            topMargin = rotated ? -(height - width) / 2 - pageRectWithMargins.Y : -pageRectWithMargins.Y;

            // origin is the anchor's top-left offset in points, minus the margins.
            origin = new TPointF(anchor.Dx1Points(xls) - leftMargin, anchor.Dy1Points(xls) - topMargin);
            return true;
        }

        /// <summary>
        /// Builds a (0, 0, w, h) box and grows it with CreateMap. Note that the parameters come
        /// height first.
        /// </summary>
        private static TUIRectangle ChangeType(double h, double w, TShapeProperties shp, double rotation)
        {
            TUIRectangle newRect = new TUIRectangle(0, 0, w, h);
            TUIRectangle pageRectWithMargins = newRect;
            CreateMap(shp, newRect, ref pageRectWithMargins, rotation);

            return pageRectWithMargins;
        }

        /// <summary>
        /// Replaces addedRect with the bounding box of the rotated shape. When bit 1 of
        /// fshadowObscured is set, it then unions in each shadow (one, or two for the two-shadow
        /// types), each moved in points by DeleteIfExists, made positive and rotated the same way.
        /// </summary>
        private static void CreateMap(TShapeProperties shp, TUIRectangle newRect, ref TUIRectangle addedRect, double angle)
        {
            PushOptional(shp, addedRect, ref addedRect, angle);

            if (shp.ShapeOptions != null && shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int ci = 1;
                UriSerializer mt = UriSerializer.IndentChars;
                if (shp.ShapeOptions != null)
                    mt = (UriSerializer)(int)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                if (mt == UriSerializer.MimeTypes || mt == UriSerializer.UIntLogTable)
                    ci = 2;

                // DeleteIfExists numbers shadows from 1, so i + 1 selects the first and then the
                // second offset.
                for (int i = 0; i < ci; i++)
                {
                    TUIRectangle copyRect = newRect;
                    DeleteIfExists(1, shp, ref copyRect, i + 1);
                    copyRect.MakePositive();
                    PushOptional(shp, copyRect, ref copyRect, angle);
                    addedRect = TUIRectangle.Union(copyRect, addedRect);
                }
            }
        }

        /// <summary>
        /// Sets only the X of p1 after rotating it about middle by the angle whose sine and cosine
        /// are given, treating Y as growing upward. RemoveRange computes the matching Y.
        /// </summary>
        private static void AddSeparators(TPointF middle, double sin, double cos, ref TPointF p1)
        {
            p1.X = middle.X + (p1.X - middle.X) * cos - (middle.Y - p1.Y) * sin;
        }

        /// <summary>
        /// Sets only the Y of the same rotation, converting back to Y growing downward.
        /// </summary>
        private static void RemoveRange(TPointF middle, double sin, double cos, ref TPointF p1)
        {
            p1.Y = middle.Y - ((p1.X - middle.X) * sin + (middle.Y - p1.Y) * cos);
        }

        /// <summary>
        /// Replaces rotatedRect with the axis-aligned bounding box of its corners rotated by angle
        /// about newRect's center; angle 0 leaves it unchanged. Only the two corners that give the
        /// X extremes and the two that give the Y extremes are rotated. Example: (0, 0, 100, 50) at
        /// 90 gives X from 25 to 75 and Y from -25 to 75, a 50 × 100 box.
        /// </summary>
        private static void PushOptional(TShapeProperties shp, TUIRectangle newRect, ref TUIRectangle rotatedRect, double angle)
        {
            if (angle==0)
                return;

            double angleBack = -angle;
            while (angleBack < 0) angleBack += 360;
            angleBack %= 360;

            // lowAngle covers [0, 90) and (180, 270). In the other quadrants the two corner pairs
            // swap roles.
            bool lowAngle = angleBack < 90 || angleBack > 180 && angleBack < 270;

            TPointF rightMiddleP1 = new TPointF(rotatedRect.Right, rotatedRect.Bottom);
            TPointF leftMiddleP1 = new TPointF(rotatedRect.Left, rotatedRect.Top);

            TPointF rightMiddleP2 = new TPointF(rotatedRect.Right, rotatedRect.Top);
            TPointF leftMiddleP2 = new TPointF(rotatedRect.Left, rotatedRect.Bottom);

            TPointF temp;

            if (!lowAngle)
            {
                temp = rightMiddleP1;
                rightMiddleP1 = rightMiddleP2;
                rightMiddleP2 = temp;

                temp = leftMiddleP1;
                leftMiddleP1 = leftMiddleP2;
                leftMiddleP2 = temp;
            }

            TPointF middle = new TPointF((newRect.Left + newRect.Right) / 2, (newRect.Top + newRect.Bottom) / 2);

            double angleRad = angleBack * Math.PI / 180;

            double cos = Math.Cos(angleRad);
            double sin = Math.Sin(angleRad);

            AddSeparators(middle, sin, cos, ref rightMiddleP1);
            AddSeparators(middle, sin, cos, ref leftMiddleP1);

            RemoveRange(middle, sin, cos, ref rightMiddleP2);
            RemoveRange(middle, sin, cos, ref leftMiddleP2);

            rotatedRect = TUIRectangle.FromLTRB(
                Math.Min(rightMiddleP1.X, leftMiddleP1.X),
                Math.Min(rightMiddleP2.Y, leftMiddleP2.Y),
                Math.Max(rightMiddleP1.X, leftMiddleP1.X),
                Math.Max(rightMiddleP2.Y, leftMiddleP2.Y));
        }
        #endregion

        #region "1. PUBLIC SHARED FUNCTIONS"
		/// <summary>
		/// Writes one shape as SVG to stream, or to a string when stream is null, and returns that
		/// string; with a stream, the builder stays unused. It returns null without writing
		/// anything for comments, shapes without an anchor, or anchors with no usable size. origin
		/// and origPageRect come back as they do in GetFieldProps.
		/// </summary>
		internal static string ScheduleJob(Stream stream, ExcelFile xls, int i, TShapeProperties shape, TUIColor bgColor, double scale,
			TSVGExportType svgType, string encoding, string svgXmlVersion, string svgPubID, IEnumerable<TSVGAttribute> svgAttributes, Encoding enc,	out TPointF origin, out TUIRectangle origPageRect)
		{
	        origin = TPointF.Empty;
            origPageRect = TUIRectangle.Empty;
            TUISize imageSize = TUISize.Empty;

	        if (shape.ObjectType == TObjectType.Comment) return null;

	        TClientAnchor anchor = shape.NestedAnchor;
	        if (anchor == null) return null;

	        CurvesData objInfo = new CurvesData();

	        shape.TimerDisabled = i;
	        objInfo.UndoLast(shape);

	        double activeWidth, activeHeight;
	        int fileW, fileH;
	        double leftMargin;
	        double topMargin;
	        TUIRectangle pageRect;

	        // The 90 only affects the pixel rounding of origPageRect; the margins and the SVG size
	        // do not depend on it.
	        if (!Constructors(xls, 90, scale, shape, ref origin, ref origPageRect, ref imageSize, anchor,
		        out activeWidth, out activeHeight, out pageRect, out fileW, out fileH, out leftMargin, out topMargin))
		        return null;
		        
	        StringBuilder sb = new StringBuilder();
	        XmlWriterSettings xs = new XmlWriterSettings();
	        if (enc != null) xs.Encoding = enc;
	        // The writer's own declaration is suppressed. For TSVGExportType.All, a declaration
	        // with standalone="no" is written by hand below instead.
	        xs.OmitXmlDeclaration = (svgType != TSVGExportType.All);
	        
	        XmlWriter xw = stream == null ? XmlWriter.Create(sb, xs) : XmlWriter.Create(stream, xs);
	        try
	        {
		        using (ParseMode hidePrintObjects = new ParseMode())
		        {
			        if (svgType == TSVGExportType.All)
			        {
				        // Uses the encoding's web name, or utf-8 when no encoding was given.
				        string enc2 = enc == null ? "utf-8" : enc.WebName;
				        xw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + enc2 + 
					        "\" standalone = \"no\"");
			        }
			        
			        // The SVG writer serves as the drawing surface, so the same rendering path
			        // used for images emits SVG elements.
			        ValueFormatter sxw = new ValueFormatter(xw, encoding, false);
			        // The SVG root is sized in unscaled points taken from the anchor.
			        sxw.DoInitialize(svgXmlVersion, svgPubID, new TUISize(activeWidth, activeHeight), svgAttributes);

			        // Output is bracketed the same way as in the image path: started here and
			        // ended in the finally.
			        sxw.TestOneSymbol();
			        try
			        {
				        VisualStates reso = new VisualStates(new TUIRectangle(leftMargin, topMargin, activeWidth, activeHeight), scale);
				        ScriptServices x = new ScriptServices(xls, sxw, hidePrintObjects, scale, THidePrintObjects.None, false, reso);
				        x.ExpectAllNodes(xls, objInfo, TXlsCellRange.FullRange(), pageRect, true);
			        }
			        finally
			        {
				        sxw.WriteDOSHeader();
			        }

			        // Ends any open elements after the surface has finished.
			        xw.WriteEndDocument();
		        }

	        }
	        finally
	        {
		        // Closing flushes the writer, so the builder's text is complete before it is
		        // returned. This also runs when rendering fails.
		        xw.Close();
	        }
	        
	        return sb.ToString();
		}
		#endregion
	}
}
