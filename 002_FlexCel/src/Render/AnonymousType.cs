/*
 * Renders the drawing objects of a sheet or chart onto a MainClass drawing target, and can also
 * render one object on its own into a bitmap or an SVG/XML stream. TestCInt64Id walks a property
 * list and calls DrawObject several times per object: a pass clipped with TClippingStyle.Exclude,
 * one or two shadow passes, and a final unclipped pass that may also emit hyperlink areas.
 * DrawObject works out each shape's rectangle and rotation, pushes a transform on the target,
 * picks a shape writer by shape type, recurses into group children and lays out shape text through
 * MaskChanged. The static entry points first size the output with CalcImageBounds, which allows
 * for rotation, nesting and shadows. They then build a fresh AnonymousType that draws into the new
 * surface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds the drawing target and settings for one render; the fields are set once in the
	/// constructor and shared by every recursive DrawObject call.
	/// </summary>
	internal class AnonymousType
	{
        /// <summary>
        /// Workbook used for theme fonts, rich text and chart lookup, and handed to every shape
        /// writer.
        /// </summary>
        private ExcelFile xls;
        /// <summary>
        /// Drawing target for every call in this class. The bracketing pairs used here must stay
        /// balanced: IsHostInList with AtMinute around transforms, DeleteBlobImpl with
        /// UnclosedString, and AddEvent with GetCommand.
        /// </summary>
        private MainClass res;
		private Importer importer;
        /// <summary>
        /// Scale used for shadow offsets in TestAddRange; it is also passed to every shape writer
        /// and to text layout.
        /// </summary>
        private double yScale;
        /// <summary>
        /// Flags checked in TestCInt64Id: Images suppresses every object, and Hyperlynks suppresses
        /// link areas.
        /// </summary>
        private THidePrintObjects hide;
        /// <summary>
        /// Holds the constructor's regenerate argument; it is forwarded to the combo box, list box,
        /// spinner and scroll bar writers and to text layout.
        /// </summary>
        private bool useTransparency;
        /// <summary>
        /// Used by GetAnchorRect to turn a cell anchor into a rectangle when the anchor isn't in
        /// chart coordinates; it is also forwarded to control writers and text layout.
        /// </summary>
        private HslaFunction captionRenderer;
        internal const double ShapeLocationMinHeightForOffice2007Glow = 5;

		/// <summary>
		/// Only stores its arguments; no drawing happens until TestCInt64Id runs.
		/// </summary>
		internal AnonymousType(ExcelFile xls, MainClass res, Importer importer, double yScale, THidePrintObjects hide, bool regenerate, HslaFunction captionRenderer)
		{
            this.xls = xls;
            this.res = res;
			this.importer = importer;
            this.yScale = yScale;
            this.hide = hide;
            this.useTransparency = regenerate;
            this.captionRenderer = captionRenderer;
		}

		/// <summary>
		/// Swaps width and height about the centre when the rotation lies in a near-vertical
		/// quarter, and returns true when it did. Example: X=0, Y=0, W=100, H=40 at 90 degrees
		/// gives centre (50,20), so X=30, Y=-30, W=40, H=100.
		/// </summary>
		private static bool SwapSidesIfRotated(ref TUIRectangle rect, double rotation)
		{
			while (rotation < 0) rotation += 360;
			rotation %= 360;

			// Angles in [45,135) and [225,315) count as vertical; 0, 44 and 315 leave the
			// rectangle unchanged.
			if (rotation >= 45 && rotation < 135 || rotation >= 225 && rotation < 315)
			{
				double cx = rect.X + rect.Width / 2;
				double cy = rect.Y + rect.Height / 2;
				double w = rect.Width / 2;
				double h = rect.Height / 2;
				rect.X = cx - h;
				rect.Y = cy - w;
				double tmp = rect.Width;
				rect.Width = rect.Height;
				rect.Height = tmp;
				return true;
			}

			return false;
		}


		/// <summary>
		/// Finds the rectangle of an anchored object relative to cellRect. It returns false when a
		/// cell anchor lies wholly outside cellRange, and the object is then not drawn.
		/// </summary>
		private bool GetAnchorRect(TClientAnchor anchor, TXlsCellRange cellRange, TUIRectangle cellRect, double shapeRotation, out TUIRectangle parentRect)
		{
			parentRect = TUIRectangle.Empty;
            TClientAnchor TempAnchor = anchor;

            // Chart coordinates run from 0 to 4000 across cellRect inset by 5 on each side.
            // Example: Left=0, Width=210, Col1=2000 gives 5 + 200*2000/4000 = 105.
            if (TempAnchor.ChartCoords)
			{
                parentRect = TUIRectangle.FromLTRB(
                          cellRect.Left + 5 + (cellRect.Width - 10) * TempAnchor.Col1 / 4000.0,
                          cellRect.Top + 5 + (cellRect.Height - 10) * TempAnchor.Row1 / 4000.0,
                          cellRect.Left + 5 + (cellRect.Width - 10) * TempAnchor.Col2 / 4000.0,
                          cellRect.Top + 5 + (cellRect.Height - 10) * TempAnchor.Row2 / 4000.0);
			}
			else
			{
                // An anchor starting right of or below the range, or ending left of or above it,
                // can't intersect the range.
                if (TempAnchor.Col1 > cellRange.Right || TempAnchor.Row1 > cellRange.Bottom) return false;
                if (TempAnchor.Col2 < cellRange.Left || TempAnchor.Row2 < cellRange.Top) return false;
				
                parentRect = captionRenderer.IdSelectors(cellRange, cellRect, TempAnchor);
            }

            // Both branches then map the anchor's child rectangle and apply the rotation swap, so
            // the caller gets the unrotated frame that BeginTransform later rotates.
            parentRect = anchor.CalcChildRect(parentRect);
            SwapSidesIfRotated(ref parentRect, shapeRotation);

			return true;
        }

        /// <summary>
        /// Items are read from index 0 to CanSetText-1, and each item's LocalHost is passed on as
        /// its object number.
        /// </summary>
        public void TestCInt64Id(IEmbeddedObjects sheet, Sdfsdf properties, TXlsCellRange range, TUIRectangle cellRect, bool fromSheet)
		{
            // Hiding images suppresses every kind of object here, charts and controls included.
            if ((hide & THidePrintObjects.Images) != 0) return;
            for (int i = 0; i < properties.CanSetText; i++)
            {
                TShapeProperties sp = properties[i];
                int objNo = sp.LocalHost;
                // Non-printing objects are drawn only when fromSheet is true; invisible objects
                // and comments are always skipped.
                if (!(sp.Print || fromSheet) || !sp.Visible || sp.ObjectType == TObjectType.Comment) continue;

                // The event opened here is closed by res.GetCommand at the end of each iteration.
                res.AddEvent(ChartPageMapping(sp.ObjectType), sp.GetAlternateText());
                bool needsEnd = false;
                bool needsEndOutside = false;
                try
                {
                    // The first pass uses ErrorText with TClippingStyle.Exclude; any
                    // DeleteBlobImpl it opens is reported back through needsEnd.
                    GraphVizEdge effectInfo = new GraphVizEdge(PendingEvent.ErrorText, 1);
                    DrawObject(sheet, objNo, sp, range, cellRect, effectInfo, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref needsEnd, fromSheet, false);
                    // From here effectInfo carries PerfCounter, which DrawObject treats as a
                    // shadow pass and offsets through TestAddRange.
                    effectInfo.Remote = PendingEvent.PerfCounter;
                    GraphVizGraph mode = GraphVizGraph.ServerInfo;
                    // With no shape options the mode stays ServerInfo, so only the single shadow
                    // pass runs.
                    if (sp.ShapeOptions != null) mode = (GraphVizGraph)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                    if (mode == GraphVizGraph.ShellVersion || mode == GraphVizGraph.InCall)
                    {
                        // FirstPrimitive is the pass number given to TestAddRange; 2 selects the
                        // second shadow offset.
                        effectInfo.FirstPrimitive = 2;
                        DrawObject(sheet, objNo, sp, range, cellRect, effectInfo, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEndOutside, fromSheet, false);
                    }
                    // The first shadow offset is drawn last, so it lies over the second one.
                    effectInfo.FirstPrimitive = 1;
                    DrawObject(sheet, objNo, sp, range, cellRect, effectInfo, TClippingStyle.None, TUIRectangle.Empty, false, ref needsEndOutside, fromSheet, false);
                }
                finally
                {
                    // Closes the DeleteBlobImpl opened in the clipped pass, even when drawing
                    // throws.
                    if (needsEnd) res.UnclosedString();
                }

                bool printLinks = (hide & THidePrintObjects.Hyperlynks) == 0;

                // The final pass is the only one that passes printLinks, so link areas
                // are emitted once per object and not once per shadow.
                DrawObject(sheet, objNo, sp, range, cellRect, new GraphVizEdge(PendingEvent.ErrorText, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref needsEndOutside, fromSheet, printLinks);

                res.GetCommand();
            }
        }

        /// <summary>
        /// Maps an object type to the event kind passed to res.AddEvent; only charts get
        /// DispatchType, and every other value, listed or not, gets EagerMapTypes.
        /// </summary>
        private SessionState ChartPageMapping(TObjectType objectType)
        {
            switch (objectType)
            {
                case TObjectType.Chart:
                    return SessionState.DispatchType;
                case TObjectType.Undefined:
                case TObjectType.Line:
                case TObjectType.Rectangle:
                case TObjectType.Oval:
                case TObjectType.Arc:
                case TObjectType.Text:
                case TObjectType.Picture:
                case TObjectType.Polygon:
#pragma warning disable 618
                case TObjectType.Button:
#pragma warning restore 618
                case TObjectType.CheckBox:
                case TObjectType.OptionButton:
                case TObjectType.EditBox:
                case TObjectType.Label:
                case TObjectType.DialogBox:
                case TObjectType.Spinner:
                case TObjectType.ScrollBar:
                case TObjectType.ListBox:
                case TObjectType.GroupBox:
                case TObjectType.ComboBox:
                case TObjectType.Comment:
                case TObjectType.MicrosoftOfficeDrawing:
                default:
                    return SessionState.EagerMapTypes;
            }
        }

        /// <summary>
        /// Calculates the rectangle and the rotation of a shape.
        /// </summary>
        private void CalcShapeRect(TXlsCellRange range, TUIRectangle rect, TShapeProperties sp, TUIRectangle parentRect, bool usePlc, out TUIRectangle rotatedRect, out double shapeRotation, out bool transform, out bool needsShapeEffects, out bool needsTextEffects)
        {
            // All out values start cleared, so a shape without an anchor reports transform false
            // and is skipped by DrawObject.
            needsShapeEffects = false;
            needsTextEffects = false;

            rotatedRect = TUIRectangle.Empty;

            shapeRotation = 0;
            if (sp.ShapeOptions != null)
            {
                // As1616 reads a 16.16 fixed-point angle. Exactly one flip reverses its direction,
                // while two flips cancel through the XOR.
                shapeRotation = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (sp.FlipH ^ sp.FlipV) shapeRotation = -shapeRotation;
            }

            transform = false;

            if (sp.Anchor != null)
            {
                // Group children are placed inside the group's rectangle instead of against sheet
                // cells, and their transform is always on.
                if (usePlc)
                {
                    transform = true;
                    rotatedRect = parentRect;

                    rotatedRect = sp.Anchor.CalcChildRect(rotatedRect);
                    SwapSidesIfRotated(ref rotatedRect, shapeRotation);
                }
                else
                {
                    // Outside a group, transform is false when the anchor misses the cell range.
                    transform = GetAnchorRect(sp.Anchor, range, rect, shapeRotation, out rotatedRect);
                }
            }
            if (transform)
            {
                // Rotation leads to a transform push for the shape, and flips are only recorded in
                // needsTextEffects.
                if (shapeRotation != 0) needsShapeEffects = true;

                if (sp.FlipH || sp.FlipV) needsTextEffects = true;
            }
        }

        /// <summary>
        /// Opens a transform on res; every caller must call res.AtMinute once afterwards, which
        /// DrawObject does in finally blocks.
        /// </summary>
        private void BeginTransform(TUIRectangle rectangle, double rotation, bool flipH, bool flipV)
        {
            res.IsHostInList();
            double cx = (rectangle.Left + rectangle.Right) / 2;
            double cy = (rectangle.Top + rectangle.Bottom) / 2;
            // Rotation is applied about the rectangle's centre with the sign reversed.
            if (rotation != 0) res.TestSafeMode(cx, cy, -rotation);
            // Flips become scaling by -1 about the centre: flipH alone gives (-1, 1), and both
            // flags give (-1, -1).
            if (flipH)
            {
                if (flipV) res.OnNavigatedTo(cx, cy, -1, -1);
                else res.OnNavigatedTo(cx, cy, -1, 1);
            }
            else
            {
                if (flipV) res.OnNavigatedTo(cx, cy, 1, -1);
            }
        }

        /// <summary>
        /// Maps the four corners through res.CountFrom under the current transform and returns
        /// their axis-aligned box, so a rotated shape gets an upright link area.
        /// </summary>
        private static TUIRectangle GetTransformedBounds(TUIRectangle r, MainClass res)
        {
            TPointF ptLT = res.CountFrom(new TPointF(r.Left, r.Top));
            TPointF ptRT = res.CountFrom(new TPointF(r.Right, r.Top));
            TPointF ptLB = res.CountFrom(new TPointF(r.Left, r.Bottom));
            TPointF ptRB = res.CountFrom(new TPointF(r.Right, r.Bottom));

            double left = Math.Min(Math.Min(Math.Min(ptLT.X, ptRT.X), ptLB.X), ptRB.X);
            double right = Math.Max(Math.Max(Math.Max(ptLT.X, ptRT.X), ptLB.X), ptRB.X);
            double top = Math.Min(Math.Min(Math.Min(ptLT.Y, ptRT.Y), ptLB.Y), ptRB.Y);
            double bottom = Math.Max(Math.Max(Math.Max(ptLT.Y, ptRT.Y), ptLB.Y), ptRB.Y);

            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Moves shapeRect to where the shadow is drawn for the given pass. Offsets are in EMUs at
        /// 12700 per point, so the default 25400 is 2 points, which is then multiplied by scale.
        /// </summary>
        internal static void TestAddRange(double scale, TShapeProperties sp, ref TUIRectangle shapeRect, int pass)
        {
            GraphVizGraph mode = (GraphVizGraph)(int)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
            int ofsX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int ofsY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            if (pass == 2)
            {
                // In the double-shadow modes the second pass uses the second offsets, which
                // default to the first ones negated and so fall on the opposite side.
                if (mode == GraphVizGraph.ShellVersion || mode == GraphVizGraph.InCall)
                {
                    ofsX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -ofsX);
                    ofsY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -ofsY);
                }
            }

            // This mode also scales the shadow. Example: Width 100 and scaleX 0.5 add 50 to x
            // unless shadowOriginX is -0.5, then the width becomes 50.
            if (mode == GraphVizGraph.TaskGeneric)
            {
                double scaleX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double scaleY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);
                double x = (ofsX / 12700.0) * scale;
                double y = (ofsY / 12700.0) * scale;
                // Compares the 16.16 origin with -0.5; at that exact value the scaled shadow keeps
                // its left or top edge instead of being shifted.
                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) x += shapeRect.Width * (1 - scaleX);
                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) y += shapeRect.Height * (1 - scaleY);
                shapeRect.X += x;
                shapeRect.Y += y;
                shapeRect.Width *= scaleX;
                shapeRect.Height *= scaleY;
            }
            else
            {
                shapeRect.X += (ofsX / 12700.0) * scale;
                shapeRect.Y += (ofsY / 12700.0) * scale;
            }
        }

        /// <summary>
        /// Draws a shape and its children.
        /// </summary>
        private void DrawObject(IEmbeddedObjects sheet, int objNo, TShapeProperties sp, TXlsCellRange range, TUIRectangle parent, GraphVizEdge shadowEffectInfo, TClippingStyle clipping, TUIRectangle parentGroup, bool inGroup, ref bool needsEnd, bool fromSheet, bool printLinks)
        {
            // Draws one shape for one pass and recurses into its children. needsEnd is shared by
            // reference across the recursion, so DeleteBlobImpl is opened at most once per pass.
            TUIRectangle rotatedRect = new TUIRectangle(0, 0, 0, 0);

            bool transform = false;
            double shapeRotation = 0;

            bool needsShapeEffects = false;
            bool needsTextEffects = false;

            bool useRect = true;
            // Geometry is computed for a primary pass, or for a shadow pass when the shape enables
            // the fshadowObscured flag at position 1. Otherwise transform stays false, nothing is
            // drawn for this shape, and its children are still visited.
            if (shadowEffectInfo.Remote == PendingEvent.ErrorText || (sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
            {
                CalcShapeRect(range, parent, sp, parentGroup, inGroup, out rotatedRect, out shapeRotation, out transform, out needsShapeEffects, out needsTextEffects);
            }

            // Shadow-pass handling: the shadow offset is applied only to unclipped passes.
            if (transform && (shadowEffectInfo.Remote != PendingEvent.ErrorText))
            {
                if (clipping == TClippingStyle.None) TestAddRange(yScale, sp, ref rotatedRect, shadowEffectInfo.FirstPrimitive);

                // When the flag at position 0 is set, this call treats the shape as a primary
                // drawing, and text and links follow; otherwise the shadow is drawn only in
                // unclipped passes.
                if (sp.ShapeOptions != null && IsShadowObscured(sp))
                {
                    shadowEffectInfo.Remote = PendingEvent.ErrorText;
                }
                else useRect = (clipping == TClippingStyle.None);
            }

            // Only rotation is pushed here; shape flips are passed as false and are handled by the
            // writers.
            if (needsShapeEffects) BeginTransform(rotatedRect, shapeRotation, false, false);
            // The writers below may replace shapeRect, and that result is the area later used for
            // the shape's text.
            TUIRectangle shapeRect = rotatedRect;

            try
            {
                if (transform && useRect)
                {

                    // In a clipped pass the first drawn shape opens DeleteBlobImpl; TestCInt64Id
                    // closes it in its finally block.
                    if (!needsEnd && (clipping != TClippingStyle.None))
                    {
                        needsEnd = true;
                        res.DeleteBlobImpl();
                    }

                    // Shapes in the text-effect range are drawn by FieldExpr and then still go
                    // through the writer below.
                    if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
                    {
                        new FieldExpr(res, xls, sp, shadowEffectInfo, rotatedRect, yScale, clipping).GetTypeInfo();
                    }

                    // Shapes with a non-null HasSetter use MimeTypeList, except picture frames and
                    // host controls, which always go to DrawShape.
                    if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.HasSetter != null)
                    {
                        shapeRect = new MimeTypeList(res, xls, sp, shadowEffectInfo, rotatedRect, yScale, clipping).GetBlobName();
                    }
                    else DrawShape(sheet, objNo, sp, shadowEffectInfo, clipping, fromSheet, ref rotatedRect, ref shapeRect);

                    // Links are emitted only when the caller asks for them and the pass is
                    // primary, using the shape's bounds under the current transform.
                    if (printLinks && shadowEffectInfo.Remote == PendingEvent.ErrorText && sp.ShapeOptions != null)
                    {
                        THyperLink link = (THyperLink)sp.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
                        if (link != null)
                        {
                            TUIRectangle r = GetTransformedBounds(rotatedRect, res);
                            // Links inside the current workbook and links with empty text get no
                            // area.
                            if (link.LinkType != THyperLinkType.CurrentWorkbook && link.Text != null && link.Text.Length > 0)
                            {
                                res.OnScrollEvent(r.X, r.Y, r.Width, r.Height, link.Text, link.Hint);
                            }
                        }
                    }
                }

                if (sp.ChildrenCount > 0)
                {
                    TUIRectangle groupRect;
                    bool groupNeedsTransform = false;
                    double groupRotation = 0;
                    bool groupNeedsShapeEffects = false;
                    bool groupNeedsTextEffects = false;
                    try
                    {
                        // Children are numbered from 1. When child 1 is NotPrimitive, its frame
                        // becomes the group rectangle and it is also transformed with its own
                        // flips; the loop starts at 2, so child 1 is never drawn as a shape.
                        if ((sp.ChildrenCount > 1) && (sp.Children(1).ShapeType == TShapeType.NotPrimitive))
                        {
                            CalcShapeRect(range, parent, sp.Children(1), parentGroup, inGroup, out groupRect, out groupRotation, out groupNeedsTransform, out groupNeedsShapeEffects, out groupNeedsTextEffects);
                            if (groupNeedsShapeEffects || groupNeedsTextEffects) BeginTransform(groupRect, groupRotation, sp.Children(1).FlipH, sp.Children(1).FlipV);
                            // parentGroup and inGroup are by-value parameters, so the new group
                            // frame reaches only this shape's descendants.
                            parentGroup = groupRect;
                            inGroup = true;
                        }
                        for (int i = 2; i <= sp.ChildrenCount; i++)
                        {
                            TShapeProperties s = sp.Children(i);
                            // Children get the original cell rectangle and the same effect info
                            // and clipping, so they take part in the same pass.
                            DrawObject(sheet, objNo, s, range, parent, shadowEffectInfo, clipping, parentGroup, inGroup, ref needsEnd, fromSheet, printLinks);
                        }
                    }
                    finally
                    {
                        // Undoes the group transform even when a child throws.
                        if (groupNeedsShapeEffects || groupNeedsTextEffects) res.AtMinute();
                    }
                }

                //Text can be typed inside shapes.
                if (transform && shadowEffectInfo.Remote == PendingEvent.ErrorText && sp.RotateTextWithShape && sp.Text != null && sp.Text.Length > 0)
                {
                    // Drawn while the shape rotation is still pushed, so the text turns with the
                    // shape; only primary passes draw text.
                    MaskChanged(sp, shapeRect);
                }
            }
            finally
            {
                // Pops the shape rotation pushed before the try block.
                if (needsShapeEffects) res.AtMinute();
            }

            // For text that doesn't rotate with the shape, layout happens after the transform is
            // removed, inside the unrotated text rectangle.
            if (transform && shadowEffectInfo.Remote == PendingEvent.ErrorText && !sp.RotateTextWithShape && sp.Text != null && sp.Text.Length > 0)
            {
                MaskChanged(sp, shapeRect);
            }
        }

        private bool IsShadowObscured(TShapeProperties sp)
        {
            // Reads position 0 of the option, while DrawObject and AddShadowBounds gate shadow
            // geometry on position 1.
            return sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        private void DrawShape(IEmbeddedObjects sheet, int objNo, TShapeProperties sp, GraphVizEdge shadowEffectInfo, TClippingStyle clipping, bool fromSheet, ref TUIRectangle rotatedRect, ref TUIRectangle shapeRect)
        {
            // One writer carries the shape, effect info, rectangle, scale and clipping;
            // DrawBasicShape handles the plain shapes and DrawComplexShape handles the rest.
            GenericWriter rsp = new GenericWriter(res, xls, sp, shadowEffectInfo, rotatedRect, yScale, clipping);
            if (!DrawBasicShape(sheet, rsp, objNo, fromSheet, ref shapeRect)) DrawComplexShape(sheet, rsp, objNo, fromSheet, ref shapeRect);
        }

        /// <summary>
        /// Returns false only for types it doesn't list. Picture frames and rectangle-like shapes
        /// leave rect unchanged, and every other branch replaces it with the writer's result.
        /// </summary>
        private bool DrawBasicShape(IEmbeddedObjects sheet, GenericWriter rsp, int objNo, bool fromSheet, ref TUIRectangle rect)
        {
            switch (rsp.TypeCharacter)
            {
                case TShapeType.PictureFrame:
                    rsp.ReadEntryPoint(sheet, objNo); break;
                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    rsp.IfUrlContains(); break;
                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    rect = rsp.WriteArray(); break;
                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    rect = rsp.ToLongString(); break;
                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    rect = rsp.Test2x2x1(); break;
                case TShapeType.RightTriangle:
                    rect = rsp.ToCSharp(); break;
                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    rect = rsp.SetWriteRole(); break;
                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    rect = rsp.GoPartial(); break;
                case TShapeType.Parallelogram:
                    // Shapes that share a writer method differ only in the numeric argument passed
                    // to it.
                    rect = rsp.ForLoop(5400); break;
                case TShapeType.FlowChartInputOutput:
                    rect = rsp.ForLoop(4320); break;
                case TShapeType.Trapezoid:
                    rect = rsp.OnInlineInt64(5400, false); break;
                case TShapeType.FlowChartManualOperation:
                    rect = rsp.OnInlineInt64(4320, false); break;
                case TShapeType.Octagon:
                    rect = rsp.WriteTimestamp(); break;
                case TShapeType.Hexagon:
                    rect = rsp.TryWriteLock(5400); break;
                case TShapeType.FlowChartPreparation:
                    rect = rsp.TryWriteLock(4320); break;
                case TShapeType.Pentagon:
                    rect = rsp.ReadRoles(); break;
                case TShapeType.Plus:
                    rect = rsp.ExcludeTypes(); break;
                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk:
                    rect = rsp.SetOffsets(); break;
                case TShapeType.Cube:
                    rect = rsp.ParseFalse(); break;
                case TShapeType.Bevel:
                    rect = rsp.SpawnMethod(); break;
                case TShapeType.FoldedCorner:
                    rect = rsp.ReadComment(); break;
                case TShapeType.SmileyFace:
                    rect = rsp.InsertText(); break;
                case TShapeType.Donut:
                    rect = rsp.GetValue1(); break;
                case TShapeType.NoSmoking:
                    rect = rsp.ReadImage(); break;
                case TShapeType.Heart:
                    rect = rsp.ReleaseObject(); break;
                case TShapeType.LightningBolt:
                    rect = rsp.FromString(); break;
                case TShapeType.Sun:
                    rect = rsp.SeatRow(); break;
                case TShapeType.Moon:
                    rect = rsp.CheckBase(); break;
                case TShapeType.Arc:
                    rect = rsp.ReDraw(); break;
                case TShapeType.BracketPair:
                    rect = rsp.WriteArray(); break;
                case TShapeType.Plaque:
                    rect = rsp.ParseEquals(); break;
                default:
                    return false;
            }
            return true;
        }

        private void DrawComplexShape(IEmbeddedObjects sheet, GenericWriter rsp, int objNo, bool fromSheet, ref TUIRectangle rect)
        {
            // Covers every type left over by DrawBasicShape; unlisted types fall back to
            // rsp.TestIn.
            switch (rsp.TypeCharacter)
            {
                case TShapeType.WedgeRectCallout:
                    rect = rsp.NotEqual(false); break;
                case TShapeType.WedgeRRectCallout:
                    rect = rsp.NotEqual(true); break;
                case TShapeType.WedgeEllipseCallout:
                    rect = rsp.ToLongString(); break;
                case TShapeType.Arrow:
                    rect = rsp.TestOkTrue(false); break;
                case TShapeType.LeftArrow:
                    rect = rsp.TestOkTrue(true); break;
                case TShapeType.UpArrow:
                    rect = rsp.ReadTimestamp(true); break;
                case TShapeType.DownArrow:
                    rect = rsp.ReadTimestamp(false); break;
                case TShapeType.LeftRightArrow:
                    rect = rsp.NextNewLine(); break;
                case TShapeType.UpDownArrow:
                    rect = rsp.GetString(); break;
                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    rect = rsp.AssertJObject(); break;
                case TShapeType.NotchedRightArrow:
                    rect = rsp.HashStream(); break;
                case TShapeType.StripedRightArrow:
                    rect = rsp.GetLogoutUrl(); break;
                case TShapeType.HomePlate:
                    rect = rsp.MakeNewVersion(); break;
                case TShapeType.Chevron:
                    rect = rsp.NewBrowser(); break;
                case TShapeType.Seal4:
                    // Seal4 to Seal32 share AddExtension and differ in the first argument (1, 2,
                    // 4, 6, 8) and the second argument (8000 or 2800).
                    rect = rsp.AddExtension(1, 8000); break;
                case TShapeType.Seal8:
                    rect = rsp.AddExtension(2, 2800); break;
                case TShapeType.Seal16:
                    rect = rsp.AddExtension(4, 2800); break;
                case TShapeType.Seal24:
                    rect = rsp.AddExtension(6, 2800); break;
                case TShapeType.Seal32:
                    rect = rsp.AddExtension(8, 2800); break;
                case TShapeType.Star:
                    rect = rsp.SelectElement(); break;
                case TShapeType.IrregularSeal1:
                    rect = rsp.EmitLoad(); break;
                case TShapeType.IrregularSeal2:
                    rect = rsp.ProcessChar(); break;
                case TShapeType.FlowChartTerminator:
                    rect = rsp.RootUrlAt(); break;
                case TShapeType.FlowChartManualInput:
                    rect = rsp.DropDatabase(); break;
                case TShapeType.FlowChartPunchedCard:
                    rect = rsp.TestInt64Shell(); break;
                case TShapeType.FlowChartSummingJunction:
                    rect = rsp.GetRuntimeMain(); break;
                case TShapeType.FlowChartOr:
                    rect = rsp.OnLaunched(); break;
                case TShapeType.FlowChartCollate:
                    rect = rsp.ClearChanges(); break;
                case TShapeType.FlowChartSort:
                    rect = rsp.MapArea(); break;
                case TShapeType.FlowChartMerge:
                    rect = rsp.CountOfOneItem(); break;
                case TShapeType.FlowChartOnlineStorage:
                    rect = rsp.SelectTemplate(); break;
                case TShapeType.FlowChartDelay:
                    rect = rsp.MultipleLet(); break;
                case TShapeType.FlowChartOffpageConnector:
                    rect = rsp.FindTypeOrNull(); break;
                case TShapeType.FlowChartDisplay:
                    rect = rsp.InsertAt(); break;
                case TShapeType.FlowChartPredefinedProcess:
                    rect = rsp.AmbiguousType(); break;
                case TShapeType.FlowChartInternalStorage:
                    rect = rsp.HidePreview(); break;
                case TShapeType.HostControl:
                    rect = DrawHostControl(sheet, rsp, objNo, importer, fromSheet); break;
                default:
                    rect = rsp.TestIn();
                    break;
            }
        }

        /// <summary>
        /// Dispatches a host control on its object type. Every branch except Chart and GroupBox
        /// first calls ReadEntryPoint. Charts are drawn through DockTarget and return the writer's
        /// LpRebootMsg rectangle.
        /// </summary>
        private TUIRectangle DrawHostControl(IEmbeddedObjects sheet, GenericWriter rsp, int objNo, Importer importer, bool fromSheet)
        {
            switch (rsp.BinaryNull.ObjectType)
            {
                case TObjectType.Chart:
                    DockTarget(new RefValueExpr((CoreProjection)rsp), objNo, importer, fromSheet);
                    return rsp.LpRebootMsg;

                case TObjectType.CheckBox:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.DoBulkInsert(objNo);

                case TObjectType.OptionButton:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.LoadCljScript(objNo);

                case TObjectType.GroupBox:
                    return rsp.AsJEnumerable(objNo);

#pragma warning disable 618
                case TObjectType.Button:
#pragma warning restore 618
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.OnInlineType();

                case TObjectType.ComboBox:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.TestSetup(objNo, importer, useTransparency, captionRenderer);

                case TObjectType.ListBox:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.ExecuteAsGet(objNo, importer, useTransparency, captionRenderer);

                case TObjectType.Spinner:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.ToColor(objNo, importer, useTransparency, captionRenderer);

                case TObjectType.ScrollBar:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.ReverseKitchen(objNo, importer, useTransparency, captionRenderer);

                default:
                    rsp.ReadEntryPoint(sheet, objNo);
                    return rsp.LpRebootMsg;
            }
        }

        /// <summary>
        /// Paints an embedded chart
        /// </summary>
        public void DockTarget(RefValueExpr EmbeddedObject, int objNo, Importer embedder, bool fromSheet)
        {
            // Draws an embedded chart's own objects through the same TestCInt64Id pipeline, using
            // the chart as the sheet, a one-cell range and the writer's LpRebootMsg as the cell
            // rectangle.
            ExcelChart ch = EmbeddedObject.TcpPortDefault.GetChart(objNo, EmbeddedObject.BinaryNull.ObjectPathAbsolute);
            // A missing chart or a chart with no series draws nothing here.
            if (ch == null || ch.SeriesCount == 0) return;
            EmbeddedObject.InstallPackage(ch, embedder);
            Sdfsdf properties = new Sdfsdf();
            for (int i = 1; i <= ch.ObjectCount; i++)
            {
                TShapeProperties sp = ch.GetObjectProperties(i, true);
                // Objects are numbered from 1, and this number reaches DrawObject as objNo.
                sp.LocalHost = i;
                properties.IntValueBasic(sp);
            }

            if (properties.CanSetText > 0) TestCInt64Id(ch, properties, new TXlsCellRange(1, 1, 1, 1), EmbeddedObject.LpRebootMsg, fromSheet);
        }

        internal void MaskChanged(TShapeProperties sp, TUIRectangle shapeRect)
        {
            // Lays out a shape's text inside its rectangle minus the text margins. Empty or null
            // text returns before DeleteBlobImpl is opened.
            if (sp.Text == null || sp.Text.Length == 0) return;

            // Paired with res.UnclosedString in the finally block, so the pair stays balanced when
            // layout throws.
            res.DeleteBlobImpl();
            try
            {
                // Margins are stored in EMUs. The defaults 91440 and 45720 give 7.2 and 3.6 points
                // at 12700 EMUs per point.
                double leftMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
                double rightMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
                double topMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
                double bottomMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;

                // Fit-to-shape replaces all four margins: 0.02*72 = 1.44 points on the left,
                // 0.025*72 = 1.8 points on top, and 0 on the right and bottom.
                if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    leftMargin = 0.02 * 72;
                    rightMargin = 0;
                    topMargin = 0.025 * 72;
                    bottomMargin = 0;
                }

                TUIRectangle innerRect = new TUIRectangle(
                        shapeRect.Left + leftMargin,
                        shapeRect.Top + topMargin,
                        shapeRect.Width - leftMargin - rightMargin,
                        shapeRect.Height - topMargin - bottomMargin);

                THFlxAlignment hAlign = THFlxAlignment.left;
                TVFlxAlignment vAlign = TVFlxAlignment.top;
                Friend hTextAlign = Friend.MouseData;
                DynamicSchema vTextAlign = DynamicSchema.RemoveAccessor;

                // Bits 4 to 6 select the vertical alignment and bits 1 to 3 the horizontal one.
                // Example: TextFlags 0x24 gives 2 in both fields, so the text is centred both
                // ways; values not listed keep top and left.
                switch ((sp.TextFlags & 0x70) >> 4)
                {
                    case 0x2: vTextAlign = DynamicSchema.PercentSign; vAlign = TVFlxAlignment.center; break;
                    case 0x3: vTextAlign = DynamicSchema.TableTriggers; vAlign = TVFlxAlignment.bottom; break;
                    case 0x4: vTextAlign = DynamicSchema.RemoveAccessor; vAlign = TVFlxAlignment.justify; break;
                }

                switch ((sp.TextFlags & 0x0E) >> 1)
                {
                    case 0x2: hTextAlign = Friend.JobsByGroup; hAlign = THFlxAlignment.center; break;
                    case 0x3: hTextAlign = Friend.UserInitiated; hAlign = THFlxAlignment.right; break;
                    case 0x4: hTextAlign = Friend.MouseData; hAlign = THFlxAlignment.justify; break;
                }

                double textRotation = 0;
                bool vertical = false;

                // Value 1 stacks text vertically, 2 and 3 turn it by 90 and -90 degrees, and any
                // other value leaves it horizontal.
                switch (sp.TextRotation)
                {
                    case 1: vertical = true; break;
                    case 2: textRotation = 90; break;
                    case 3: textRotation = -90; break;
                }

                TUIColor defColor = Colors.Black;
                TFlxFont font = new TFlxFont();
                // Default font when no theme font applies; Size20 is set to 200.
                font.Name = "Arial";
                font.Size20 = 200;

                if (sp.ShapeThemeFont != null)
                {
                    // Minor and major scheme fonts supply both the typeface and the colour;
                    // TFontScheme.None keeps Arial in black.
                    TThemeFontScheme fontScheme = xls.GetThemeNoClone().Elements.FontScheme;
                    TThemeFont themeFont = null;
                    switch (sp.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None:
                            themeFont = null; break;
                        case TFontScheme.Minor:
                            themeFont = fontScheme.MinorFont; break;
                        case TFontScheme.Major:
                            themeFont = fontScheme.MajorFont; break;
                    }
                    if (themeFont != null)
                    {
                        font.Name = themeFont.Latin.TypefaceName(xls);
                        defColor = sp.ShapeThemeFont.ThemeColor.ToColor(xls);
                    }
                }

                ChainPredicate charBounds = new ChainPredicate(TFlxFontStyles.None);
                // Brackets the text layout; closed by res.GetCommand after PushToken.
                res.AddEvent(SessionState.ArrayType, null);

                // Tabs are expanded before layout; the reading order is taken from context.
                CurrentChain field = new CurrentChain(CreateDelegate(sp.TextAsRichString(xls)), TFlxReadingOrder.Context);
                
                // innerRect, shapeRect, defColor, charBounds and hTextAlign are passed by
                // reference and may be changed by the layout.
                FilterSettings.PushToken(xls, res, importer, yScale, useTransparency, captionRenderer, -1, -1, ref innerRect, ref shapeRect, null, true, false, 0, true, false, hAlign, vAlign, textRotation, vertical, font, ref defColor, ref charBounds, ref hTextAlign, vTextAlign, 0, field, false, true, 0, null, false, false);

                res.GetCommand();
            }
            finally
            {
                res.UnclosedString();
            }
        }

        internal static TRichString CreateDelegate(TRichString r)
        {
            // Each tab becomes eight spaces, so the text layout measures tabs as spaces.
            return r.Replace("\t", "        ");
        }

        /// <summary>
        /// Renders a single shape into an image.
        /// </summary>
        public static TUIImage GetColorBgra(ExcelFile xls, double dpi, TUISmoothingMode smoothingMode, bool showSheetGridlines, TUIInterpolationMode interpolationMode, int objectIndex, TShapeProperties ShoSp, bool renderImage, TUIColor backgroundColor, double scale, out TPointF newPointPos, out TUIRectangle shapeRect, out TUISize imageSize)
        {
            // Returns null for comments, objects without an anchor, empty or invalid bounds, and
            // also when renderImage is false. In that last case the out sizes and positions are
            // still filled.
            TShapeProperties sp = ShoSp;
            newPointPos = TPointF.Empty;
            shapeRect = TUIRectangle.Empty;
            imageSize = TUISize.Empty;
            if (sp.ObjectType == TObjectType.Comment) return null;
            // A path ending in "\0" names the first child of an object, so the properties of the
            // parent path are used instead, for example "\5\0" becomes "\5".
            if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0")) sp = xls.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);
            TClientAnchor anchor = sp.NestedAnchor;
            if (anchor == null) return null;

            Sdfsdf properties = new Sdfsdf();
            sp.LocalHost = objectIndex;
            // A one-element list holding only this object, numbered with objectIndex.
            properties.IntValueBasic(sp);

            double wInPoints, hInPoints;
            int wInImage, hInImage;
            double newXInPoints, newYInPoints;
            TUIRectangle r;

            if (!CalcImageBounds(xls, dpi, scale, sp, out newPointPos, out shapeRect, out imageSize, anchor, out wInPoints, out hInPoints, out r, out wInImage, out hInImage, out newXInPoints, out newYInPoints)) { return null; }
            if (!renderImage) return null;

            using (Utilities u = Utilities.TestStrictRead(dpi, smoothingMode, showSheetGridlines, interpolationMode, backgroundColor, wInImage, hInImage))
            {
                using (Importer importer = new Importer())
                {
                    MainClass res = u.ValidateMinute();
                    // GetNLogIcon is called before drawing, and LinkedResource closes it in the
                    // finally block below.
                    res.GetNLogIcon();
                    try
                    {
                        // The origin offsets from CalcImageBounds move the shape so that its
                        // rotated and shadowed bounds start at the image's top-left corner.
                        SubClass captionRenderer = new SubClass(new TUIRectangle(newXInPoints, newYInPoints, wInPoints, hInPoints), scale);
                        AnonymousType rXlsDrawingHelper = new AnonymousType(xls, res, importer, scale, THidePrintObjects.None, false, captionRenderer);
                        // fromSheet is true, so the object is drawn even when it is set not to
                        // print; the full range keeps the cell-range test from rejecting it.
                        rXlsDrawingHelper.TestCInt64Id(xls, properties, TXlsCellRange.FullRange(), r, true);
                    }
                    finally { res.LinkedResource(); }
                }
                // The image is taken after the drawing target has been closed, while the Utilities
                // instance is still open.
                return u.ExpandNodes();
            }
        }
       
        /// <summary>
        /// Calculates the wInPoints and hInPoints of the image (considering margins), and its size in pixels
        /// hInImage and wInImage, as well as the new position of the object.
        /// </summary>
        private static bool CalcImageBounds(ExcelFile xls, double dpi, double scale, TShapeProperties ShoSp, out TPointF newPointPos, out TUIRectangle shapeRect, out TUISize imageSize, TClientAnchor anchor, out double wInPoints, out double hInPoints, out TUIRectangle parentRect, out int wInImage, out int hInImage, out double newXInPoints, out double newYInPoints)
        {
            // Returns false when a nested path can't be resolved or the size is negative or zero
            // in both directions, and every out value has a defined value by then.
            parentRect = TUIRectangle.Empty;
            wInImage = hInImage = 0;
            newXInPoints = newYInPoints = 0;
            shapeRect = TUIRectangle.Empty;
            double shapeRotation = 0;
            if (ShoSp.ShapeOptions != null)
            {
                shapeRotation = ShoSp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (ShoSp.FlipH ^ ShoSp.FlipV) shapeRotation = -shapeRotation;
            }

            newPointPos = TPointF.Empty;
            imageSize = TUISize.Empty;
            TClientAnchor tempAnchor = anchor;
            wInPoints = hInPoints = 0;
            TUISize childScale = new TUISize(1, 1);

            string objectPath = ShoSp.ObjectPathAbsolute;
            // Objects inside groups take their anchor from the top-level object and scale its size
            // by each child anchor along the path.
            if (tempAnchor.ChildAnchor != null || ObjectPathIsSubObject(objectPath))
            {
                if (!GetNestedAnchor(xls, objectPath, ref tempAnchor, ref childScale)) return false;
            }

            // Fills height and width in points from the anchor; nested objects are then scaled by
            // childScale.
            tempAnchor.CalcImageCoordsInPoints(ref hInPoints, ref wInPoints, xls);

            hInPoints = hInPoints * childScale.Height;
            wInPoints = wInPoints * childScale.Width;

            if (wInPoints < 0 || hInPoints < 0) return false;
            if (wInPoints == 0 && hInPoints == 0) return false;

            // Scaled and rotation-swapped frame at the origin; GetShapeBounds grows it for
            // rotation and shadows.
            shapeRect = new TUIRectangle(0, 0, wInPoints * scale, hInPoints * scale);
            bool hasRotation = SwapSidesIfRotated(ref shapeRect, shapeRotation);

            parentRect = GetShapeBounds(shapeRect.Height, shapeRect.Width, ShoSp, shapeRotation);

            // Pixel size rounds up and adds one. Example: 100 points at 96 dpi gives
            // ceil(133.33)+1 = 135 pixels.
            wInImage = (int)Math.Ceiling(parentRect.Width * dpi / 72) + 1;
            hInImage = (int)Math.Ceiling(parentRect.Height * dpi / 72) + 1;

            imageSize = new TUISize(wInImage, hInImage);
            // The width and height are converted back from the rounded pixels, so 135 pixels at 96
            // dpi give 101.25 points, slightly more than the shape itself.
            shapeRect = new TUIRectangle(parentRect.Left, parentRect.Top, wInImage * 72 / dpi, hInImage * 72 / dpi);

            // Shifts the drawing so the bounds start at 0. A swapped frame also moves by half the
            // difference between height and width, in opposite directions on the two axes.
            newXInPoints = hasRotation ? ((hInPoints - wInPoints) / 2) - parentRect.X : -parentRect.X;
            newYInPoints = hasRotation ? -((hInPoints - wInPoints) / 2) - parentRect.Y : -parentRect.Y;

            // The object's new sheet position is its anchor offset minus that shift, so it tracks
            // the padded image's corner.
            newPointPos = new TPointF(tempAnchor.Dx1Points(xls) - newXInPoints, tempAnchor.Dy1Points(xls) - newYInPoints);

            return true;
        }

        private static bool ObjectPathIsSubObject(string objectPath)
        {
            // True when a backslash follows the first character: "\3\0" is a sub-object, while
            // "\3" and null or empty paths are not.
            if (string.IsNullOrEmpty(objectPath)) return false;
            return objectPath.Substring(1).Contains("\\");
        }

        private static bool GetNestedAnchor(ExcelFile xls, string objectPath, ref TClientAnchor anchor, ref TUISize sheetOffset)
        {
            string result = objectPath;
            // The path must look like "\top\child\...", where the first segment is a top-level
            // object index and later segments are zero-based child indexes. Example: "\3\1" gives
            // object 3, then Children(2).
            if (!result.StartsWith("\\")) return false;
            result = result.Substring(1);
            int l = result.IndexOf("\\");
            if (l < 0) l = result.Length;
            if (l <= 0) return false;
            result = result.Substring(0, l);

            int childIndex;
            // A first segment that isn't a number fails the whole lookup.
            if (!Int32.TryParse(result, out childIndex)) return false;
            TShapeProperties parent = xls.GetObjectProperties(childIndex, true);
            anchor = parent.NestedAnchor;

            // l now points at the backslash before the next segment in objectPath, because the
            // earlier index was taken after the leading backslash was removed.
            l++;
            int newL;
            while (l + 1 < objectPath.Length)
            {
                newL = objectPath.IndexOf("\\", l + 1);
                if (newL < 0) newL = objectPath.Length;
                if (!Int32.TryParse(objectPath.Substring(l + 1, newL - l - 1), out childIndex)) return false;
                // Segments are zero-based while Children is 1-based, which explains the +1 on the
                // next line.
                if (childIndex < 0 || childIndex >= parent.ChildrenCount) return false;

                parent = parent.Children(childIndex + 1);
                // Every nested level must carry a child anchor, or the size can't be derived.
                if (parent.NestedAnchor == null || parent.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor childAnchor = parent.NestedAnchor.ChildAnchor;
                // The width and height factors multiply by each child anchor's extent; a negative
                // product fails the lookup.
                sheetOffset.Width *= childAnchor.Dx2 - childAnchor.Dx1;
                if (sheetOffset.Width < 0) return false;
                sheetOffset.Height *= childAnchor.Dy2 - childAnchor.Dy1;
                if (sheetOffset.Height < 0) return false;

                l = newL;
            }

            return true;
        }


        private static TUIRectangle GetShapeBounds(double hInPoints, double wInPoints, TShapeProperties Bindings, double d)
        {
            // Bounds of a w by h shape at the origin after rotation, grown to cover any drawn
            // shadows.
            TUIRectangle result = new TUIRectangle(0, 0, wInPoints, hInPoints);

            TUIRectangle r = result;
            AddShadowBounds(Bindings, result, ref r, d);

            return r;
        }

        private static void AddShadowBounds(TShapeProperties ems, TUIRectangle rect, ref TUIRectangle newRect, double rotation)
        {
            // newRect starts equal to rect, so a zero rotation leaves the unrotated rectangle.
            GetRotatedBounds(ems, newRect, ref newRect, rotation);

            // Shadows count toward the bounds only when the flag at position 1 is set, which
            // matches the gate DrawObject uses for shadow geometry.
            if (ems.ShapeOptions != null && ems.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int pass = 1;
                GraphVizGraph mode = GraphVizGraph.ServerInfo;
                if (ems.ShapeOptions != null) mode = (GraphVizGraph)(int)ems.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                if (mode == GraphVizGraph.ShellVersion || mode == GraphVizGraph.InCall) pass = 2;

                for (int i = 0; i < pass; i++)
                {
                    TUIRectangle r = rect;
                    // Offsets are applied at scale 1, then normalised with MakePositive and
                    // rotated like the shape before being merged into the bounds.
                    TestAddRange(1, ems, ref r, i + 1);
                    r.MakePositive();
                    GetRotatedBounds(ems, r, ref r, rotation);
                    newRect = TUIRectangle.Union(r, newRect);
                }
            }
        }

        /// <summary>
        /// Rotates the X of xy about pt with a = sin and b = cos, where Y grows downward, which is
        /// why pt.Y - xy.Y appears.
        /// </summary>
        private static void RotateX(TPointF pt, double a, double b, ref TPointF xy)
        {
            xy.X = pt.X + (xy.X - pt.X) * b - (pt.Y - xy.Y) * a;
        }

        private static void RotateY(TPointF pt, double a, double b, ref TPointF xy)
        {
            xy.Y = pt.Y - ((xy.X - pt.X) * a + (pt.Y - xy.Y) * b);
        }

        /// <summary>
        /// Returns the axis-aligned box of r rotated about its centre. Example: (0,0,100,40) at 90
        /// degrees gives (30,-30,70,70), a 40 by 100 box on the same centre.
        /// </summary>
        private static void GetRotatedBounds(TShapeProperties ems, TUIRectangle r, ref TUIRectangle newRect, double rotation)
        {
            // Zero rotation leaves newRect as the caller set it.
            if (rotation == 0) return;

            double rot = -rotation;
            while (rot < 0) rot = rot + 360;
            rot = rot % 360;
            // In the other quarters the corner pairs are swapped, so BR and TL still give the
            // extreme X values and TR and BL the extreme Y values; only those coordinates are
            // computed.
            bool rightSideUp = rot < 90 || rot > 180 && rot < 270;

            TPointF BR = new TPointF(r.Right, r.Bottom);
            TPointF TL = new TPointF(r.Left, r.Top);
            TPointF TR = new TPointF(r.Right, r.Top);
            TPointF BL = new TPointF(r.Left, r.Bottom);

            if (!rightSideUp)
            {
                TPointF temp = BR;
                BR = TR;
                TR = temp;

                TPointF temp2 = TL;
                TL = BL;
                BL = temp2;
            }

            TPointF center = new TPointF((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
            double angle = rot * Math.PI / 180;
            double b = Math.Cos(angle);
            double a = Math.Sin(angle);
            RotateX(center, a, b, ref BR);
            RotateX(center, a, b, ref TL);
            RotateY(center, a, b, ref TR);
            RotateY(center, a, b, ref BL);

            newRect = TUIRectangle.FromLTRB(Math.Min(BR.X, TL.X), Math.Min(TR.Y, BL.Y),
                Math.Max(BR.X, TL.X), Math.Max(TR.Y, BL.Y));
        }


        /// <summary>
        /// Writes one object as SVG/XML to outputStream or to a string. It returns null for
        /// comments, objects without an anchor, and bounds that fail.
        /// </summary>
        internal static string GetVarNames(Stream outputStream, ExcelFile xls, int objNo, TShapeProperties sp, TUIColor backgroundColor, double dpi, TSVGExportType xmlFormat, string sheetName, string reqName, string url, IEnumerable<TSVGAttribute> manifestHeaders, Encoding encoding, out TPointF newPointPos, out TUIRectangle shapeRect)
        {
            newPointPos = TPointF.Empty;
            shapeRect = TUIRectangle.Empty;
            TUISize imageSize = TUISize.Empty;

            if (sp.ObjectType == TObjectType.Comment) return null;
            TClientAnchor anchor = sp.NestedAnchor;
            if (anchor == null) return null;

            Sdfsdf properties = new Sdfsdf();
            sp.LocalHost = objNo;
            properties.IntValueBasic(sp);

            double wInPoints, hInPoints;
            int wInImage, hInImage;
            double newXInPoints, newYInPoints;
            TUIRectangle r;

            // The pixel size is computed at a fixed 90, and the caller's dpi value is passed as
            // the scale, which also becomes the drawing scale below.
            if (!CalcImageBounds(xls, 90, dpi, sp, out newPointPos, out shapeRect, out imageSize, anchor, out wInPoints, out hInPoints, out r, out wInImage, out hInImage, out newXInPoints, out newYInPoints)) { return null; }

            StringBuilder sb = new StringBuilder();

            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            if (encoding != null) xmlSettings.Encoding = encoding;
            // The declaration is written only for HTML5, which also writes its own processing
            // instruction naming the encoding, or utf-8 when none is given.
            xmlSettings.OmitXmlDeclaration = xmlFormat != TSVGExportType.HTML5;
            XmlWriter w = outputStream == null ? XmlWriter.Create(sb, xmlSettings) : XmlWriter.Create(outputStream, xmlSettings);
            try{
            using (Importer importer = new Importer())
            {
                if (xmlFormat == TSVGExportType.HTML5)
                {
                    string name = encoding == null ? "utf-8" : encoding.WebName;
                    w.WriteProcessingInstruction("xml", String.Concat("version=\"1.0\" encoding=\"", name, "\" standalone = \"no\""));
                }

                // CachedValues receives the size in points, and GetNLogIcon and LinkedResource
                // bracket the drawing, as in GetColorBgra.
                ETagTuple res = new ETagTuple(w, sheetName, false);
                    res.CachedValues(reqName, url, new TUISize(wInPoints, hInPoints), manifestHeaders);
                    res.GetNLogIcon();
                    try
                    {
                        SubClass captionRenderer = new SubClass(new TUIRectangle(newXInPoints, newYInPoints, wInPoints, hInPoints), dpi);
                        AnonymousType rXlsDrawingHelper = new AnonymousType(xls, res, importer, dpi, THidePrintObjects.None, false, captionRenderer);
                        rXlsDrawingHelper.TestCInt64Id(xls, properties, TXlsCellRange.FullRange(), r, true);
                    }
                    finally { res.LinkedResource(); }
                // CreatePopup is called after the drawing is closed and before the document is
                // ended.
                res.CreatePopup();
                w.WriteEndDocument();
            }

            }
            finally
            {
                // The writer is closed even when drawing throws, which flushes its output to the
                // stream or the builder.
                w.Close();
            }

                // When outputStream is given, nothing is written to sb, so the returned string is
                // empty.
                return sb.ToString();
        }
    }
}
