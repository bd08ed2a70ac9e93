/*
 * Draws lists of drawing objects onto a LeafCmplx128 target: shapes, shadows, group members, form
 * controls, embedded charts, hyperlink areas and shape text. It can also render one shape on its
 * own to an image or an SVG document. BasicAuth walks the list and runs shadow passes and then a
 * main pass for each shape through FindTypeOrNull. That method places the shape from its anchor,
 * opens a rotation block when needed, dispatches on shape type and recurses into group children.
 * One TheBuildMethod selector is shared and changed across a shape's passes, so the order of its
 * assignments matters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the rendering context shared by every shape drawn through one instance. Nothing in it
    /// changes after construction, so one instance can draw several object lists in a row, as
    /// GetFiles does when it recurses into a chart.
    /// </summary>
    internal class LdTokenPattern
    {
        /// <summary>
        /// Workbook used to resolve shape text, theme fonts and colors; it is also handed to every
        /// path builder.
        /// </summary>
        private readonly ExcelFile xls;
        /// <summary>
        /// Drawing target. Its opening and closing calls are issued in matched pairs:
        /// TestMod/FromOrdinal with OutputTypes, GenTypedArgs with GetPayload, UpdateMetadata with
        /// ShouldBeSelect. That is why the closing calls sit in finally blocks.
        /// </summary>
        private readonly LeafCmplx128 gg;

        /// <summary>
        /// Inset kept on every side of the visible rectangle when OnParsed maps a chart-relative
        /// anchor into the chart area.
        /// </summary>
        internal const double EventAppeared = 5;

        /// <summary>
        /// Passed unchanged to the text renderer and to the list-type form controls; the static
        /// entry points create a fresh one per call and dispose it.
        /// </summary>
        private readonly CsrfToken bookmarks;
        /// <summary>
        /// Factor applied to shadow offsets in AndTest and handed to every path builder and to the
        /// text renderer; the static entry points store their zoom here.
        /// </summary>
        private readonly double resolution;
        /// <summary>
        /// Checked in two places: the Images flag makes BasicAuth draw nothing, and the Hyperlynks
        /// flag turns off hyperlink areas in the main pass.
        /// </summary>
        private readonly THidePrintObjects hidePrintObjects;
        private readonly bool exportTabColors;
        /// <summary>
        /// Turns sheet anchors into canvas rectangles through LastError and is forwarded to the
        /// form-control renderers.
        /// </summary>
        private readonly Attendee sheetCanvasProvider;

        /// <summary>
        /// Only stores its arguments, with no checks.
        /// </summary>
        internal LdTokenPattern(ExcelFile xls, LeafCmplx128 gg, CsrfToken bookmarks, double resolution, THidePrintObjects hidePrintObjects, bool exportTabColors, Attendee sheetCanvasProvider)
        {
            this.xls = xls;
            this.gg = gg;
            this.bookmarks = bookmarks;
            this.resolution = resolution;
            this.hidePrintObjects = hidePrintObjects;
            this.exportTabColors = exportTabColors;
            this.sheetCanvasProvider = sheetCanvasProvider;
        }

        /// <summary>
        /// Rotates a rectangle around its center
        /// </summary>
        private static bool Inherits(ref TUIRectangle rect, double degrees)
        {
            while (degrees < 0) degrees += 360;
            // The loop above makes degrees non-negative, so the remainder lands in [0,360) even
            // for input such as -450, which becomes 270.
            degrees %= 360;

            // Only angles within 45 degrees of a quarter turn swap the sides. A 100×40 rectangle
            // at (0,0) at 90 degrees has center (50,20) and becomes X 30, Y -30, 40 wide and 100
            // tall, with the same center. Angles of 0–45 and 135–225 leave it untouched, and the
            // result tells the caller whether a swap happened.
            if ((degrees >= 45 && degrees < 135) || (degrees >= 225 && degrees < 315))
            {
                double x = rect.X + rect.Width / 2;
                double y = rect.Y + rect.Height / 2;
                double width = rect.Width / 2;
                double height = rect.Height / 2;
                
                // The new X subtracts half the old height and the new Y half the old width, which
                // keeps the swapped rectangle on the original center.
                rect.X = x - height;
                rect.Y = y - width;
                double temp = rect.Width;
                rect.Width = rect.Height;
                rect.Height = temp;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps an anchor to a drawing rectangle inside the visible area. It returns false only for
        /// a sheet-anchored shape lying wholly outside the visible cell range; chart-anchored
        /// shapes are never rejected. The child-anchor narrowing and the quarter-turn swap are
        /// applied after either mapping.
        /// </summary>
        private bool OnParsed(TClientAnchor anchor, TXlsCellRange visibleRows, TUIRectangle visibleRect, double rotation, out TUIRectangle rc)
        {
            rc = TUIRectangle.Empty;
            // Chart-relative anchors use a 0–4000 scale per axis over the area inset by
            // EventAppeared. With visibleRect Left 0 and Width 410, Col1 2000 gives 0 + 5 +
            // 400*2000/4000 = 205, the horizontal middle.
            TClientAnchor anchor1 = anchor;
            //if the image is anchored to the chart, and the graphic frame doesn't cover the entire chart. We need to calculate its coordinates related to
            //the chart.
            if (anchor1.ChartCoords)
                rc = TUIRectangle.FromLTRB(visibleRect.Left + EventAppeared + (visibleRect.Width - 2 * EventAppeared) * anchor1.Col1 / 4000,
                  visibleRect.Top + EventAppeared + (visibleRect.Height - 2 * EventAppeared) * anchor1.Row1 / 4000,
                  visibleRect.Left + EventAppeared + (visibleRect.Width - 2 * EventAppeared) * anchor1.Col2 / 4000,
                  visibleRect.Top + EventAppeared + (visibleRect.Height - 2 * EventAppeared) * anchor1.Row2 / 4000);

            else //in sheet coordinates.
            {
                // Rejects a shape that starts right of or below the visible range. The next test
                // rejects one that ends left of or above it. A shape that only partly overlaps
                // passes both and is placed in full.
                if (anchor1.Col1 > visibleRows.Right
                    ||
                    anchor1.Row1 > visibleRows.Bottom)
                    return false;

                if (anchor1.Col2 < visibleRows.Left || anchor1.Row2 < visibleRows.Top)
                    return false;

                // Sheet placement is left to the canvas provider, which gets the visible range and
                // rectangle as well as the anchor.
                rc = sheetCanvasProvider.LastError(visibleRows, visibleRect, anchor1);
            }

            // anchor and anchor1 are the same object. Transform runs before Inherits, so the child
            // fractions are taken of the unrotated rectangle.
            Transform(anchor, ref rc);
            Inherits(ref rc, rotation);

            return true;
        }

        /// <summary>
        /// Narrows rc to the part described by the anchor's child anchor, whose Dx/Dy values act as
        /// fractions of the current rectangle; with no child anchor rc is unchanged. Example: rc at
        /// X 10, width 100, with Dx1 0.25 and Dx2 0.75, gives X 35 and width 50.
        /// </summary>
        private static void Transform(TClientAnchor anchor, ref TUIRectangle rc)
        {
            if (anchor.ChildAnchor != null)
            {
                double offsetScaleX1 = anchor.ChildAnchor.Dx1;
                double offsetScaleY1 = anchor.ChildAnchor.Dy1;
                double offsetScaleX2 = anchor.ChildAnchor.Dx2;
                double offsetScaleY2 = anchor.ChildAnchor.Dy2;

                // Width and height are read before any assignment, so all four results come from
                // the original size.
                double width = rc.Width;
                double height = rc.Height;

                rc.X = rc.Left + width * offsetScaleX1;
                rc.Y = rc.Top + height * offsetScaleY1;
                rc.Width = width * (offsetScaleX2 - offsetScaleX1);
                rc.Height = height * (offsetScaleY2 - offsetScaleY1);
            }
        }

        /// <summary>
        /// Draws each shape in objects in list order; nothing is drawn when hidePrintObjects
        /// contains Images. Each shape gets a shadow pass with Exclude clipping, a second-shadow
        /// pass for double shadows only, the first shadow unclipped, and finally the shape itself.
        /// forceDrawHiddenAndNoAnchor lets non-printing shapes through, but never invisible ones.
        /// </summary>
        public void BasicAuth(IEmbeddedObjects shapeDrawer, ArrayWrapper objects, TXlsCellRange visibleRows, TUIRectangle visibleRect, bool forceDrawHiddenAndNoAnchor)
        {
            if ((hidePrintObjects & THidePrintObjects.Images) != 0)
                return;

            // objects is read from index 0 to Canvas-1; GetFiles and the static entry points fill
            // it through GetKeys.
            for (int i = 0; i < objects.Canvas; i++)
            {
                TShapeProperties shp = objects[i];

                // SegmentLength is set by GetFiles or by the static entry points. It is passed
                // down as the index given to CreateWithName, to the control renderers and to
                // GetChart.
                int printObjectIndex = shp.SegmentLength;

                if (!shp.Print && !forceDrawHiddenAndNoAnchor)
                    continue;

                if (!shp.Visible)
                    continue;

                //Comments are only rendered when asked directly.
                if (shp.ObjectType == TObjectType.Comment)
                    continue;

                // Opens per-shape metadata with the alternate text, tagged by NotifyClosed. The
                // ShouldBeSelect after the main pass matches it for every shape that gets this
                // far.
                gg.UpdateMetadata(NotifyClosed(shp.ObjectType), shp.GetAlternateText());

                // beginGroup is set when the Exclude pass opens a group block on gg, and is closed
                // in the finally below. The later passes clip with None, so they never set
                // beginDef.
                bool beginGroup = false;
                bool beginDef = false;

                TheBuildMethod shadowSelector;
                ParserState shadowType;

                try
                {
                    //Shadow
                    shadowSelector = new TheBuildMethod(GoogleConsumer.Aggregates, 1);
                    // First shadow pass, with Aggregates and Exclude clipping. FindTypeOrNull
                    // computes a rectangle here only when fshadowObscured, queried with 1, is on,
                    // so shapes without a shadow draw nothing in the three shadow passes.
                    FindTypeOrNull(shapeDrawer, printObjectIndex, shp, visibleRows, visibleRect, shadowSelector, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref beginGroup, forceDrawHiddenAndNoAnchor, false);

                    // FindTypeOrNull may have switched the shared selector to Aggregates, so it is
                    // reset to Numerator before the unclipped shadow passes.
                    shadowSelector.CallVirt = GoogleConsumer.Numerator;

                    // Without shape options the shadow type stays DaysOfWeek, which never adds the
                    // second shadow.
                    shadowType = ParserState.DaysOfWeek;
                    if (shp.ShapeOptions != null)
                        shadowType = (ParserState)(int)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                    // Length and Unhandled shadow types draw two shadows. InitException 2 makes
                    // AndTest use the second offsets, which default to the first offsets negated.
                    if (shadowType == ParserState.Length || shadowType == ParserState.Unhandled)
                    {
                        shadowSelector.InitException = 2;
                        FindTypeOrNull(shapeDrawer, printObjectIndex, shp, visibleRows, visibleRect, shadowSelector, TClippingStyle.None, TUIRectangle.Empty, false, ref beginDef, forceDrawHiddenAndNoAnchor, false);
                    }

                    // InitException 1 selects the primary offsets; this pass follows the optional
                    // second shadow, so it paints over it.
                    shadowSelector.InitException = 1;
                    FindTypeOrNull(shapeDrawer, printObjectIndex, shp, visibleRows, visibleRect, shadowSelector, TClippingStyle.None, TUIRectangle.Empty, false, ref beginDef, forceDrawHiddenAndNoAnchor, false);

                }
                finally
                {
                    // Closes the group block from the Exclude pass even when a pass throws.
                    if (beginGroup)
                        gg.GetPayload();
                }

                // returnImages is true when the Hyperlynks flag is clear; only then does the main
                // pass add hyperlink areas.
                bool returnImages = ((hidePrintObjects & THidePrintObjects.Hyperlynks) == 0);

                // The main pass uses a fresh Accessor selector, so changes made to the shadow
                // selector do not carry over. Accessor always computes the rectangle, whatever the
                // shadow options say.
                FindTypeOrNull(shapeDrawer, printObjectIndex, shp, visibleRows, visibleRect, new TheBuildMethod(GoogleConsumer.Accessor, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref beginDef, forceDrawHiddenAndNoAnchor, returnImages);

                gg.ShouldBeSelect();
            }
        }

        /// <summary>
        /// Returns Whatever.Stacktrace for charts and Whatever.PrettyBody for every other object
        /// type, for use by UpdateMetadata.
        /// </summary>
        private Whatever NotifyClosed(TObjectType objType)
        {
            switch (objType)
            {
                case TObjectType.Chart: return Whatever.Stacktrace;
                default: return Whatever.PrettyBody;
            }
        }

        /// <summary>
        /// Computes one shape's rectangle, its rotation and whether it is drawn. Rotation is read
        /// from the Rotation option and negated when exactly one of FlipH and FlipV is set. A shape
        /// without an anchor is never drawn. Inside a group (hasClipping) the shape is placed in
        /// clipRectangle by its child anchor with no visibility test; otherwise OnParsed decides.
        /// beginGroup asks the caller for a rotation block and is true only for a drawn, rotated
        /// shape.
        /// </summary>
        private void GetFromTo(TXlsCellRange visibleRows, TUIRectangle visibleRect, TShapeProperties shp, TUIRectangle clipRectangle, bool hasClipping, out TUIRectangle rc, out double rotation, out bool draw, out bool beginGroup)
        {
            beginGroup = false;
            rc = default(TUIRectangle);

            rotation = 0;
            if (shp.ShapeOptions != null)
            {
                rotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shp.FlipH ^ shp.FlipV) rotation = -rotation;
            }

            draw = false;
            if (shp.Anchor != null)
            {
                if (hasClipping)
                {
                    draw = true;
                    rc = clipRectangle;
                    Transform(shp.Anchor, ref rc);
                    Inherits(ref rc, rotation);
                }
                else
                {
                    draw = OnParsed(shp.Anchor, visibleRows, visibleRect, rotation, out rc);
                }
            }

            if (rotation != 0)
            {
                if (draw)
                    beginGroup = true;
            }
        }
    
        
        /// <summary>
        /// Opens a rotation block: TestMod, then FromOrdinal at the rectangle's center with the
        /// negated angle. Each caller pairs it with gg.OutputTypes in a finally.
        /// </summary>
        private void BlockCreate(TUIRectangle rc, double rotation)
        {
            gg.TestMod();
            gg.FromOrdinal((rc.Left + rc.Right) / 2, (rc.Top + rc.Bottom) / 2, -rotation);
        }

        /// <summary>
        /// Maps the four corners of rcNoRot through gg.BlobTypeHeader and returns the axis-aligned
        /// box around the mapped points; the main pass uses it for the hyperlink area.
        /// </summary>
        private static TUIRectangle EndExists(TUIRectangle rcNoRot, LeafCmplx128 gg)
        {
            var a = gg.BlobTypeHeader(new TPointF(rcNoRot.Left, rcNoRot.Top));
            var b = gg.BlobTypeHeader(new TPointF(rcNoRot.Right, rcNoRot.Top));
            var c = gg.BlobTypeHeader(new TPointF(rcNoRot.Left, rcNoRot.Bottom));
            var d = gg.BlobTypeHeader(new TPointF(rcNoRot.Right, rcNoRot.Bottom));

            // Taking the minimum and maximum over all four points keeps the size non-negative
            // whatever order the mapped corners come out in.
            double left = Math.Min(Math.Min(Math.Min(a.X, b.X), c.X), d.X);
            double right = Math.Max(Math.Max(Math.Max(a.X, b.X), c.X), d.X);
            double top = Math.Min(Math.Min(Math.Min(a.Y, b.Y), c.Y), d.Y);
            double bottom = Math.Max(Math.Max(Math.Max(a.Y, b.Y), c.Y), d.Y);

            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Moves rect to where a shadow goes, and also scales it for one shadow type. Offsets are
        /// in 1/12700 point and are multiplied by zoom: the default 25400 is 2 points, so at zoom
        /// 1.5 the shadow moves 3 right and 3 down. shp.ShapeOptions must not be null.
        /// </summary>
        internal static void AndTest(double zoom, TShapeProperties shp, ref TUIRectangle rect, int shadowIndex)
        {
            ParserState shadowType = (ParserState)(int)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
            int offsetX = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int offsetY = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            // Only the second shadow of a double shadow reads the second offsets. Their defaults
            // are the first offsets negated, so with no explicit values the two shadows fall on
            // opposite sides.
            if (shadowIndex == 2)
            {
                if (shadowType == ParserState.Length || shadowType == ParserState.Unhandled)
                {
                    offsetX = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offsetX);
                    offsetY = (int)shp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offsetY);
                }
            }

            // ProjectionId shadows are scaled as well. Unless the origin on an axis is -0.5, the
            // shift also adds the size lost to scaling. Width 100, scaleX 0.5, offset 25400 and
            // zoom 1 give dx = 2 + 50 = 52 and width 50.
            if (shadowType == ParserState.ProjectionId)
            {
                double scaleX = shp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double scaleY = shp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);
                double dx = offsetX / 12700d * zoom;
                double dy = offsetY / 12700d * zoom;

                double originX = shp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
                if (originX != -0.5) dx += rect.Width * (1 - scaleX);

                double originY = shp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);
                if (originY != -0.5) dy += rect.Height * (1 - scaleY);

                rect.X += dx;
                rect.Y += dy;
                rect.Width *= scaleX;
                rect.Height *= scaleY;
                return;
            }

            // Every other shadow type is only translated and keeps the shape's size.
            rect.X += offsetX / 12700d * zoom;
            rect.Y += offsetY / 12700d * zoom;
        }

        /// <summary>
        /// Draws one shape for one pass and recurses into its group children. Shadow passes get a
        /// rectangle only when the shadow option is on, and AndTest shifts it unless clipping is
        /// Exclude. If TestSetHint is true, the shared selector switches to Aggregates and the
        /// shape is drawn; otherwise a shadow pass draws only with clipping None. Text is added in
        /// the Accessor pass: inside the rotation block with RotateTextWithShape, after it
        /// otherwise.
        /// </summary>
        private void FindTypeOrNull(IEmbeddedObjects shapeDrawer, int printObjectIndex, TShapeProperties shp, TXlsCellRange visibleRows, TUIRectangle visibleRect, TheBuildMethod selector, TClippingStyle shrink, TUIRectangle clipRectangle, bool hasClipping, ref bool beginGroup, bool forceDrawHiddenAndNoAnchor, bool returnImages)
        {
            TUIRectangle rect = new TUIRectangle(0, 0, 0, 0);
            // rectNoRot is reset once the rotation block is open and then replaced by whatever the
            // path builder returns; AddUsing lays text out in that final value.
            TUIRectangle rectNoRot =rect;
            bool draw = false;
            double rotation = 0;
            bool beginDef = false;
            // Starts true, so the Accessor pass always draws; shadow passes may turn it off below.
            bool setCairoColor = true;

            if (selector.CallVirt == GoogleConsumer.Accessor || (shp.ShapeOptions != null && shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
                GetFromTo(visibleRows, visibleRect, shp, clipRectangle, hasClipping, out rect, out rotation, out draw, out beginDef);

            if (draw)
            {
                if ((selector.CallVirt != GoogleConsumer.Accessor))
                {
                    if (shrink == TClippingStyle.None)
                        AndTest(resolution, shp, ref rect, selector.InitException);

                    // Setting CallVirt changes the caller's selector too, which is why BasicAuth
                    // resets it before the later shadow passes.
                    if (shp.ShapeOptions != null && TestSetHint(shp))
                        selector.CallVirt = GoogleConsumer.Aggregates;
                    else
                        setCairoColor = (shrink == TClippingStyle.None);
                }
            }

            // The rotation block opens around the rectangle after the shadow shift, so a shadow
            // rotates about its own center.
            if (beginDef)
                BlockCreate(rect, rotation);

            rectNoRot = rect;
            try
            {
                if (draw)
                {
                    if (setCairoColor)
                    {
                        // The first shape drawn in an Exclude pass opens a single group block for
                        // the whole pass, group children included. beginGroup is passed by
                        // reference, and BasicAuth closes the block.
                        if (!beginGroup && shrink != TClippingStyle.None)
                        {
                            beginGroup = true;
                            gg.GenTypedArgs();
                        }

                        // Shapes in the TextPlainText..TextCanDown range draw their text effect
                        // first, then still go on to the geometry below.
                        if (shp.ShapeType >= TShapeType.TextPlainText &&
                            shp.ShapeType <= TShapeType.TextCanDown)
                        {
                            (new AbstractType(gg, xls, shp, selector, rect, resolution, shrink)).WriteTask();
                        }


                        // Shapes that carry their own path (IsCaptured set) are drawn from it.
                        // Picture frames and host controls always go through the preset dispatch,
                        // where their image or control is produced.
                        if (shp.ShapeType != TShapeType.PictureFrame && shp.ShapeType != TShapeType.HostControl && shp.IsCaptured != null)
                        {
                            rectNoRot = (new PathIsAbsolute(gg, xls, shp, selector, rect, resolution, shrink)).DeleteCore();
                        }
                        else
                        {
                            TestOrNoArgs(shapeDrawer, printObjectIndex, shp, selector, shrink, returnImages, ref rect, ref rectNoRot);
                        }

                        //Hyperlinks
                        if (returnImages && selector.CallVirt == GoogleConsumer.Accessor && shp.ShapeOptions != null)
                        {
                            // Links into the current workbook and links with empty text add no
                            // area.
                            var hyp = (THyperLink)shp.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
                            if (hyp != null)
                            {
                                // Uses rect rather than the builder's result, so the area follows
                                // the anchored rectangle.
                                var rcNoRot = EndExists(rect, gg);

                                if (hyp.LinkType != THyperLinkType.CurrentWorkbook && hyp.Text != null && hyp.Text.Length > 0)
                                    gg.SetCairoColor(rcNoRot.X, rcNoRot.Y, rcNoRot.Width, rcNoRot.Height, hyp.Text, hyp.Hint);
                            }
                        }
                    }
                }

                // Children are visited even when the group itself is not drawn, so each member is
                // still placed and tested on its own.
                if (shp.ChildrenCount > 0)
                {
                    TUIRectangle parentRect;
                    bool parentDraw = false;
                    double parentRotation = 0;
                    bool parentBeginDef = false;

                    try
                    {
                        // Children are numbered from 1. With at least two children and a
                        // NotPrimitive first one, that child's rectangle becomes the clip for the
                        // rest, with its own rotation block. Child 1 is never drawn itself, since
                        // the loop starts at 2.
                        if (shp.ChildrenCount > 1 && shp.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            GetFromTo(visibleRows, visibleRect, shp.Children(1), clipRectangle, hasClipping, out parentRect, out parentRotation, out parentDraw, out parentBeginDef);
                            if (parentBeginDef)
                                BlockCreate(parentRect, parentRotation);

                            // From here on, the children are placed inside parentRect by their
                            // child anchors in GetFromTo instead of against the visible range.
                            clipRectangle = parentRect;
                            hasClipping = true;
                        }

                        for (int k = 2; k <= shp.ChildrenCount; k++)
                        {
                            TShapeProperties shap2 = shp.Children(k);
                            FindTypeOrNull(shapeDrawer, printObjectIndex, shap2, visibleRows, visibleRect, selector, shrink, clipRectangle, hasClipping, ref beginGroup,
                                forceDrawHiddenAndNoAnchor, returnImages);
                        }
                    }
                    finally
                    {
                        // The group's rotation block closes only after all children are drawn, so
                        // they rotate with the group.
                        if (parentBeginDef)
                            gg.OutputTypes();
                    }
                }

                // Text that rotates with the shape is drawn before the finally below closes the
                // shape's rotation block.
                if (draw)
                    if (selector.CallVirt == GoogleConsumer.Accessor && shp.RotateTextWithShape)
                        AddUsing(shp, rectNoRot);
            }
            finally
            {
                // Closes this shape's rotation block even if drawing it or a child throws.
                if (beginDef)
                    gg.OutputTypes();
            }

            // Text that does not rotate is drawn only after the rotation block is closed, in the
            // rectangle returned by the builder.
            if (draw)
                if (selector.CallVirt == GoogleConsumer.Accessor && !shp.RotateTextWithShape)
                    AddUsing(shp, rectNoRot);
        }

        /// <summary>
        /// Reads fshadowObscured with 0 as the last argument, while FindTypeOrNull and Feature gate
        /// on the same option read with 1. A true result makes shadow passes draw under the
        /// Aggregates selector.
        /// </summary>
        private bool TestSetHint(TShapeProperties shp)
        {
            return shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }
        
        /// <summary>
        /// Builds one PintaCore for the shape and tries the two dispatch tables in order;
        /// OnOrderPlaced runs only when CancelAsync does not handle the type.
        /// </summary>
        private void TestOrNoArgs(IEmbeddedObjects shapeDrawer, int printImageIndex, TShapeProperties shp, TheBuildMethod selector, TClippingStyle shrink, bool returnImages, ref TUIRectangle rect, ref TUIRectangle rectNoRot)
        {
            var gd = new PintaCore(gg, xls, shp, selector, rect, resolution, shrink);

            if (CancelAsync(shapeDrawer, gd, printImageIndex, returnImages, ref rectNoRot)) 
                return;
            OnOrderPlaced(shapeDrawer, gd, printImageIndex, returnImages, ref rectNoRot);
        }
        
        /// <summary>
        /// Covers preset shapes built from simple geometry, plus picture frames, and returns false
        /// for any other type so OnOrderPlaced takes it. Rectangle, TextBox, FlowChartProcess and
        /// PictureFrame leave rc as passed in; the other cases replace it with the builder's
        /// result.
        /// </summary>
        private bool CancelAsync(IEmbeddedObjects shapeDrawer, PintaCore gd, int printImageIndex, bool returnImages, ref TUIRectangle rc)
        {
            switch (gd.MyLookup)
            {
                //--------------- Simple geometry,boundary=(0,0,21600,21600)
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                case TShapeType.Rectangle: gd.PushWrapped(); break;

                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess: rc = gd.StubAsset(); break;

                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector: rc = gd.InvokeOnError(); break;

                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision: rc = gd.GetRepository(); break;

                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract: rc = gd.DeleteToken(); break;

                case TShapeType.RightTriangle: rc = gd.ToHashSet(); break;

                case TShapeType.Line:
                case TShapeType.StraightConnector1: rc = gd.ScriptNames(); break;

                // Several builders serve more than one shape with different numbers:
                // Parallelogram, Trapezoid and Hexagon pass 5400, while their flowchart
                // counterparts below pass 4320.
                case TShapeType.Parallelogram: rc = gd.SetKeyColumn(5400); break;
                
                case TShapeType.Trapezoid: rc = gd.ToRatio(5400, false); break;

                case TShapeType.Hexagon: rc = gd.GetMax(5400); break;
                
                case TShapeType.Octagon: rc = gd.NewCommand(); break;

                case TShapeType.Plus: rc = gd.Tokenise(); break;

                case TShapeType.Pentagon: rc = gd.BitwiseXor(); break;

                //------------ Simple geometry with 21600,43200 given as a boundary

                case TShapeType.FlowChartInputOutput: rc = gd.SetKeyColumn(4320); break;

                case TShapeType.FlowChartManualOperation: rc = gd.ToRatio(4320, false); break;

                case TShapeType.FlowChartPreparation: rc = gd.GetMax(4320); break;

              //--------------------- Simple geometry, boundary = (0,0,43200,21600)

                case TShapeType.FlowChartMagneticDisk:
                case TShapeType.Can: rc = gd.BrokenMethod(); break;
                
                case TShapeType.Cube: rc = gd.IsLower(); break;

                case TShapeType.Bevel: rc = gd.LoadModuleFile(); break;

                case TShapeType.FoldedCorner: rc = gd.ResolveDbPath(); break;
                
                case TShapeType.SmileyFace: rc = gd.ReplyWith(); break;
                
                case TShapeType.Donut: rc = gd.ForData(); break;
                
                case TShapeType.NoSmoking: rc = gd.EmitExit(); break;
                
                case TShapeType.Heart: rc = gd.VerifyMatches(); break;
                
                case TShapeType.LightningBolt: rc = gd.ArrayUInt(); break;
                
                case TShapeType.Sun: rc = gd.ApplyLimit(); break;
                
                case TShapeType.Moon: rc = gd.TryParse(); break;

                case TShapeType.Arc: rc = gd.PrettyPrint(); break;
                
                // BracketPair reuses the builder of RoundRectangle and FlowChartAlternateProcess.
                case TShapeType.BracketPair: rc = gd.StubAsset(); break;
                
                case TShapeType.Plaque: rc = gd.InsertTrigger(); break;


                // PictureFrame hands drawing to shapeDrawer through CreateWithName with the
                // object's index.
                case TShapeType.PictureFrame: gd.CreateWithName(shapeDrawer, printImageIndex); break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Second dispatch table, covering callouts, block arrows, stars and banners, more
        /// flowchart shapes and host controls. Any type missing from both tables falls to
        /// OnResumed, so every shape gets some geometry.
        /// </summary>
        private void OnOrderPlaced(IEmbeddedObjects shapeDrawer, PintaCore gd, int printImageIndex, bool returnImages, ref TUIRectangle rc)
        {
            switch (gd.MyLookup)
            {
                //--------------- Callouts
                case TShapeType.WedgeRectCallout: rc = gd.DeleteAlice(false); break;

                // The flag is the only difference between the square and rounded wedge callouts;
                // the ellipse callout reuses the Ellipse builder.
                case TShapeType.WedgeRRectCallout: rc = gd.DeleteAlice(true); break;

                case TShapeType.WedgeEllipseCallout: rc = gd.InvokeOnError(); break;


                //----------------Block Arrows
                case TShapeType.Arrow: rc = gd.RedirectTo(false); break;

                // RedirectTo serves the right and left arrows and ClassCleanup the up and down
                // arrows, with the flag telling each pair apart.
                case TShapeType.LeftArrow: rc = gd.RedirectTo(true); break;

                case TShapeType.UpArrow: rc = gd.ClassCleanup(true); break;

                case TShapeType.DownArrow: rc = gd.ClassCleanup(false); break;

                case TShapeType.LeftRightArrow: rc = gd.BinaryGcd(); break;

                case TShapeType.UpDownArrow: rc = gd.UseMockAdapter(); break;


                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout: rc = gd.GetStart(); break;


                case TShapeType.NotchedRightArrow: rc = gd.CreateIsFalse(); break;

                case TShapeType.StripedRightArrow: rc = gd.TestRange(); break;

                case TShapeType.HomePlate: rc = gd.VisitNew(); break;

                case TShapeType.Chevron: rc = gd.EmptyComment(); break;

                //--------------------Stars and banners
                case TShapeType.Seal4: rc = gd.TestTwoMinKeys(1, 8000); break;

                // All seals share TestTwoMinKeys. The first argument grows with the point count,
                // from 1 for Seal4 to 8 for Seal32; the second is 8000 for Seal4 and 2800 for the
                // rest.
                case TShapeType.Seal8: rc = gd.TestTwoMinKeys(2, 2800); break;
                
                case TShapeType.Seal16: rc = gd.TestTwoMinKeys(4, 2800); break;

                case TShapeType.Seal24: rc = gd.TestTwoMinKeys(6, 2800); break;
                
                case TShapeType.Seal32: rc = gd.TestTwoMinKeys(8, 2800); break;
                
                case TShapeType.Star: rc = gd.GetAssociation(); break;
                
                case TShapeType.IrregularSeal1: rc = gd.EndUndoGroup(); break;
                
                case TShapeType.IrregularSeal2: rc = gd.CreateManifest(); break;
                
                //--------------------Flowchart Shapes
                case TShapeType.FlowChartTerminator: rc = gd.GetProxy(); break;

                case TShapeType.FlowChartManualInput: rc = gd.ToArgb(); break;

                case TShapeType.FlowChartPunchedCard: rc = gd.GetSignarture(); break;

                case TShapeType.FlowChartSummingJunction: rc = gd.EvaluateAsInt(); break;

                case TShapeType.FlowChartOr: rc = gd.WhenTransform(); break;

                case TShapeType.FlowChartCollate: rc = gd.GetWriteLock(); break;

                case TShapeType.FlowChartSort: rc = gd.Tailoff(); break;

                case TShapeType.FlowChartMerge: rc = gd.Symmetric(); break;

                case TShapeType.FlowChartOnlineStorage: rc = gd.WriteBoolean(); break;

                case TShapeType.FlowChartDelay: rc = gd.BodyDelegate(); break;

                case TShapeType.FlowChartOffpageConnector: rc = gd.GetIndexer(); break;

                case TShapeType.FlowChartDisplay: rc = gd.CreateTwo(); break;

                case TShapeType.FlowChartPredefinedProcess: rc = gd.TraceFailTest(); break;

                case TShapeType.FlowChartInternalStorage: rc = gd.Test3655Case4(); break;

                // Host controls are drawn by PropertyValues according to their object type.
                case TShapeType.HostControl: rc = PropertyValues(shapeDrawer, gd, printImageIndex, bookmarks, returnImages); break;


                default: rc = gd.OnResumed(); break;
            }
        }



        /// <summary>
        /// Draws a host control by its object type and returns the rectangle given for it. Charts
        /// are drawn by recursing into their own objects through GetFiles. Group boxes get only
        /// SpecifiedTest. Every other type is first handed to sm through CreateWithName and then
        /// draws its own appearance; unknown types return gd.WhenToKill.
        /// </summary>
        private TUIRectangle PropertyValues(IEmbeddedObjects sm, PintaCore gd, int printObjectIndex, CsrfToken reduce, bool returnImages)
        {
            switch (gd.CaretDisplay.ObjectType)
            {
                case TObjectType.Chart:
                    // The chart goes through GetFiles on a LeafProc made from gd; the reported
                    // rectangle is gd.WhenToKill.
                    GetFiles(new LeafProc((SqlCeDialect)gd), printObjectIndex, reduce, returnImages);
                    return gd.WhenToKill;
                case TObjectType.CheckBox:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.PointCount(printObjectIndex);
                case TObjectType.OptionButton:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.UpdateStates(printObjectIndex);

                case TObjectType.GroupBox:
                    return gd.SpecifiedTest(printObjectIndex);
               
                case TObjectType.Button:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.IsEntryPoint();

                case TObjectType.ComboBox:
                    gd.CreateWithName(sm, printObjectIndex);
                    // The list-type controls also take the bookmarks field, the tab-color flag and
                    // the canvas provider.
                    return gd.EmitNull(printObjectIndex, bookmarks, exportTabColors, sheetCanvasProvider);
               
                case TObjectType.ListBox:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.ConvertFrom(printObjectIndex, bookmarks, exportTabColors, sheetCanvasProvider);
                    
                case TObjectType.Spinner:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.TestNotExists(printObjectIndex, bookmarks, exportTabColors, sheetCanvasProvider);
                    
                case TObjectType.ScrollBar:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.CheckOut(printObjectIndex, bookmarks, exportTabColors, sheetCanvasProvider);
               
                default:
                    gd.CreateWithName(sm, printObjectIndex);
                    return gd.WhenToKill;
            }
        }

        /// <summary>
        /// Draws an embedded chart's own objects; nothing happens for a missing chart or one with
        /// no series. RequireColumns runs first. Then each chart object, numbered 1 to ObjectCount,
        /// gets its number in SegmentLength and is drawn through BasicAuth on this instance, with
        /// the chart as the embedded-object source.
        /// </summary>
        public void GetFiles(LeafProc gd, int printImageIndex, CsrfToken phr, bool returnImages)
        {
            ExcelChart ch = gd.Signers.GetChart(printImageIndex, gd.CaretDisplay.ObjectPathAbsolute);
            if (ch == null || ch.SeriesCount == 0)
                return;

            gd.RequireColumns(ch, phr);

            ArrayWrapper objects = new ArrayWrapper();
            for (int i = 1; i <= ch.ObjectCount; i++)
            {
                TShapeProperties shp = ch.GetObjectProperties(i, true);
                shp.SegmentLength = i;
                objects.GetKeys(shp);
            }
            
            if (objects.Canvas > 0)
                BasicAuth(ch, objects, new TXlsCellRange(1,1,1,1), gd.WhenToKill, returnImages);
        }


        #region Text
        /// <summary>
        /// Draws a shape's text inside rc minus the text margins, with alignment, orientation, font
        /// and color taken from the shape. Null or empty text draws nothing and opens no block. The
        /// rest is wrapped in GenTypedArgs … GetPayload, which closes even on failure.
        /// shp.ShapeOptions must not be null when text is present.
        /// </summary>
        internal void AddUsing(TShapeProperties shp, TUIRectangle rc)
        {
            if (shp.Text == null || shp.Text.Length == 0)
                return;
            gg.GenTypedArgs();
            try
            {
                // Margins are in 1/12700 point. The defaults 0x16530 (91440) and 0xB268 (45672)
                // come to 7.2 points left and right and about 3.6 points top and bottom.
                double textOffLeft = shp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 0x16530) / 12700d; 
                double textOffRight = shp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 0x16530) / 12700d;
                double textOffTop = shp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 0xB268) / 12700d; 
                double textOffBottom = shp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 0xB268) / 12700d;

                // Fit-to-shape (queried with 3) replaces all four margins with fixed values: 1.44
                // left, 1.8 top, none on the other two sides.
                if (shp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    textOffLeft = 1.44;
                    textOffRight = 0;
                    textOffTop = 1.8;
                    textOffBottom = 0;
                }

                // Example: rc 100×50 at (0,0) with default margins gives a text rectangle at about
                // (7.2, 3.6), sized about 85.6×42.8.
                TUIRectangle textRect = new TUIRectangle(rc.Left + textOffLeft, rc.Top + textOffTop, rc.Width - textOffLeft - textOffRight, rc.Height - textOffTop - textOffBottom);

                bool wordWrap = true;

                THFlxAlignment halign = THFlxAlignment.left;

                TVFlxAlignment valign = TVFlxAlignment.top;
                ParserContext mode = ParserContext.Fullname;
                // Bits 4–6 of TextFlags hold the vertical setting. For TextFlags 0x24, (0x24 &
                // 0x70) >> 4 = 2, which centers the text; values other than 2, 3 and 4 keep top
                // alignment with mode Fullname.
                int vert = (shp.TextFlags & 0x70) >> 4;
                switch (vert)
                {
                    case 2:   //MsoTextAnchorMiddle 
                        mode = ParserContext.Ampersand;
                        valign = TVFlxAlignment.center;
                        break;
                    case 3:
                        mode = ParserContext.Rsclean;
                        valign = TVFlxAlignment.bottom;
                        break;
                    case 4:
                        mode = ParserContext.Fullname;
                        valign = TVFlxAlignment.justify;
                        break;
                }

                DestinationFoo scale = DestinationFoo.LinkHtml;
                // Bits 1–3 hold the horizontal setting. The same 0x24 gives (0x24 & 0x0E) >> 1 =
                // 2, centered; values other than 2, 3 and 4 stay left. Value 4 justifies while
                // keeping the default scale.
                int horz = (shp.TextFlags & 0x0E) >> 1;
                switch (horz)
                {
                    case 2:   //MsoTextAdjustCenter 
                        scale = DestinationFoo.ScriptHtml;
                        halign = THFlxAlignment.center;
                        break;
                    case 3:
                        scale = DestinationFoo.LastModified;
                        halign = THFlxAlignment.right;
                        break;
                    case 4:
                        scale = DestinationFoo.LinkHtml;
                        halign = THFlxAlignment.justify;
                        break;
                }

                double rotation = 0;
                bool dontwrap = false;

                // TextRotation 1 turns wrapping off; 2 and 3 rotate by 90 and -90 degrees; any
                // other value keeps horizontal, wrapped text.
                switch (shp.TextRotation)
                {
                    case 1:
                        dontwrap = true;
                        break;
                    case 2: //msoTextOrientationDownward:
                        rotation = 90;
                        break;
                    case 3://msoTextOrientationUpward:
                        rotation = -90;
                        break;
                }

                // Defaults are Arial with Size20 200 and black. A theme font replaces name and
                // color only for the Minor or Major scheme.
                TFlxFont font = new TFlxFont();
                font.Name = "Arial";
                font.Size20 = 200;

                TUIColor autoTheme = Colors.Black;
                if (shp.ShapeThemeFont != null)
                {
                    var xlstheme = xls.GetThemeNoClone();
                    var fontScheme = xlstheme.Elements.FontScheme;

                    TThemeFont scheme = null;
                    switch (shp.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None: scheme = null; break;
                        case TFontScheme.Minor: scheme = fontScheme.MinorFont; break;
                        case TFontScheme.Major: scheme = fontScheme.MajorFont; break;
                    }

                    if (scheme != null)
                    {
                        // Typeface and color both come from the workbook theme; with
                        // TFontScheme.None the Arial and black defaults stay.
                        font.Name = scheme.Latin.TypefaceName(xls);
                        autoTheme = shp.ShapeThemeFont.ThemeColor.ToColor(xls);
                    }
                }

                CielFixture fontStyle = new CielFixture(TFlxFontStyles.None);



                // Text gets its own metadata entry, which the ShouldBeSelect after rendering
                // closes.
                gg.UpdateMetadata(Whatever.IndexHint, null);

                // Tabs are expanded first. The text is then laid out with word wrap on and the
                // computed alignment, rotation, font and color, with textRect and rc passed by
                // reference.
                TRichString rs = TestSetAliases(shp.TextAsRichString(xls));
                DocumentScript.UnpackPointer(xls, gg, bookmarks, resolution, exportTabColors, sheetCanvasProvider, -1, -1, ref textRect, ref rc, null, true, false, 0, wordWrap, 
                    false, halign, valign, rotation, dontwrap, font, ref autoTheme, ref fontStyle, ref scale, mode, 0,
                    new Int128(rs, TFlxReadingOrder.Context), false, true, 0, null, false, false);
                gg.ShouldBeSelect();
            }
            finally
            {
                gg.GetPayload();
            }
        }


        /// <summary>
        /// Replaces each tab character with eight spaces.
        /// </summary>
        internal static TRichString TestSetAliases(TRichString rs)
        {
            return rs.Replace("\t", "        ");
        }
        
        #endregion



        #region static methods

        /// <summary>
        /// Prints Image to a metafile. 
        /// </summary>
        /// <param name="xls">Excel File containing the image data</param>
        /// <param name="newResolution">Resolution of the metafile. Set it to 72*zoom to keep the same size</param>
        /// <param name="newSmoothingMode">Smooth Mode</param>
        /// <param name="onlyForeground">If true, will only draw the foreground, and assume that background is already drawn in the graphics object.</param> 
        /// <param name="InterpolationMode">Interpolation Mode</param>
        /// <param name="page">The page n the excel sheet that will be printed</param>
        /// <param name="shp">Object that will be converted to a metafile.</param>
        /// <param name="winMetaFile">If false, no image is returned.</param>
        /// <param name="backColor">Default backColor</param>
        /// <param name="zoom">Resolution that the metafile will be optimized for.</param>
        /// <param name="bounds">Floating point rectangle where the shape bound will be written.</param>
        /// <param name="shapeSizeInPixels">The image size in pixels that will be returned.</param>
        /// <returns>Metafile for the object.</returns>
        public static TUIImage MatchEvent(ExcelFile xls, double newResolution, TUISmoothingMode newSmoothingMode, bool onlyForeground, TUIInterpolationMode InterpolationMode, int page, TShapeProperties shp, bool winMetaFile, TUIColor backColor, double zoom, out TPointF shapeOffset, out TUIRectangle bounds, out TUISize shapeSizeInPixels)
        {
            shapeOffset = TPointF.Empty;
            bounds = TUIRectangle.Empty;
            shapeSizeInPixels = TUISize.Empty;

            // Comments and shapes without a nested anchor return null, leaving the out values
            // empty.
            if (shp.ObjectType == TObjectType.Comment) return null;

            TClientAnchor anchor = shp.NestedAnchor;
            if (anchor == null) return null;

            ArrayWrapper objects = new ArrayWrapper();
            // The shape's SegmentLength is overwritten with page, so page becomes the index used
            // when the shape draws its picture or control.
            shp.SegmentLength = page;
            objects.GetKeys(shp);

            double width; double height; int vmlWidth; int vmlHeight; double offsetx; double offsety;
            TUIRectangle rc;

            // NoMagic fills bounds, shapeSizeInPixels and shapeOffset, and fails for a negative
            // size or when both sides are zero.
            if (!NoMagic(
                xls, newResolution, zoom, shp, ref shapeOffset, ref bounds, ref shapeSizeInPixels, anchor,
                out width, out height, out rc, out vmlWidth, out vmlHeight, out offsetx, out offsety)) return null;

            // With winMetaFile false, the bounds, size and offset are still returned, but no
            // image.
            if (!winMetaFile) return null;
            
            // The target is vmlWidth × vmlHeight pixels. It and phr are disposed on exit, after
            // TestEnUs has produced the image.
            using (SyncStatus sss = SyncStatus.RegisterLocal(newResolution, newSmoothingMode, onlyForeground, InterpolationMode, backColor, vmlWidth, vmlHeight))
            {
                using (CsrfToken phr = new CsrfToken())
                {
                    LeafCmplx128 gg = sss.IListSmokeTest();
                    // SetLength and RemoveAt bracket the drawing; RemoveAt runs even if BasicAuth
                    // throws, before the image is taken.
                    gg.SetLength();
                    try
                        {
                            // The canvas provider maps anchors into a rectangle at (offsetx,
                            // offsety) with the shape's point size. BasicAuth then draws with the
                            // full cell range, rc as the visible area and forced drawing, so
                            // non-printing shapes render too.
                            WordList gd = new WordList(new TUIRectangle(offsetx, offsety, width, height), zoom);
                            LdTokenPattern aa = new LdTokenPattern(xls, gg, phr, zoom, THidePrintObjects.None, false, gd);
                            aa.BasicAuth(xls, objects, TXlsCellRange.FullRange(), rc, true);
                    }
                    finally
                    {
                        gg.RemoveAt();
                    }
                }
                return sss.TestEnUs();
            }
        }

        /// <summary>
        /// Computes the output size for a shape drawn alone. The point size from the anchor is
        /// scaled by zoom, swapped for near-quarter turns and widened by DoSave to hold the rotated
        /// shape and its shadows. Pixel counts round up and add one, and bounds is reset to that
        /// pixel size in points. Returns false for a negative size or when both sides are zero.
        /// </summary>
        private static bool NoMagic(ExcelFile xls, double resolution, double zoom, TShapeProperties shp, ref TPointF shapeOffset, ref TUIRectangle bounds, ref TUISize shapeSizeInPixels, TClientAnchor anchor, out double width, out double height, out TUIRectangle rc, out int vmlWidth, out int vmlHeight, out double offsetx, out double offsety)
        {
            rc = TUIRectangle.Empty;
            vmlWidth = 0;
            vmlHeight = 0;
            offsetx = 0;
            offsety = 0;
            double rotation = 0;
            if (shp.ShapeOptions != null)
            {
                // Same rotation rule as GetFromTo: negated when exactly one flip is set.
                rotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shp.FlipH ^ shp.FlipV) rotation = -rotation;
            }

            width = 0;
            height = 0;
            // CalcImageCoordsInPoints takes height before width.
            anchor.CalcImageCoordsInPoints(ref height, ref width, xls);

            if (width < 0 || height < 0) return false;
            if (width == 0 && height == 0) return false;
            
            bounds = new TUIRectangle(0, 0, width * zoom, height * zoom);
            bool rotated = Inherits(ref bounds, rotation);

            rc = DoSave(bounds.Height, bounds.Width, shp, rotation);

           
            // Example: rc 100 points wide at resolution 144 gives ceil(200) + 1 = 201 pixels, and
            // a bounds width of 201 * 72 / 144 = 100.5 points.
            vmlWidth = (int)Math.Ceiling(rc.Width * resolution / 72) + 1;
            vmlHeight = (int)Math.Ceiling(rc.Height * resolution / 72) + 1;

            shapeSizeInPixels = new TUISize(vmlWidth, vmlHeight);
            bounds = new TUIRectangle(rc.Left,rc.Top, vmlWidth * 72 / resolution, vmlHeight * 72 / resolution);

            // Without the swap, the offsets only cancel rc's origin. With it, half of height minus
            // width is added to X and subtracted from Y: for a 100×40 shape, that is -30 on X and
            // +30 on Y before rc is subtracted.
            offsetx = rotated ? (height - width) / 2 - rc.X : -rc.X;
            offsety = rotated ? -(height - width) / 2 - rc.Y : -rc.Y;
            // shapeOffset is the anchor's first-cell offset in points minus the drawing offset.
            shapeOffset = new TPointF(anchor.Dx1Points(xls) - offsetx, anchor.Dy1Points(xls) - offsety);
            return true;
        }

        /// <summary>
        /// Builds a rectangle at the origin, sdBase wide and sdDisp tall, and returns it as grown
        /// by Feature.
        /// </summary>
        private static TUIRectangle DoSave(double sdDisp, double sdBase, TShapeProperties shp, double rotation)
        {
            TUIRectangle r = new TUIRectangle(0, 0, sdBase, sdDisp);
            TUIRectangle rc = r;
            Feature(shp, r, ref rc, rotation);
            return rc;
        }

        /// <summary>
        /// First rotates r about its own center. When the shadow option (queried with 1) is on,
        /// each shadow rectangle is offset at zoom 1, rotated about its own center and united with
        /// r. Double shadow types add two rectangles; all others add one.
        /// </summary>
        private static void Feature(TShapeProperties shp, TUIRectangle shapeRect, ref TUIRectangle r, double rotation)
        {
            WithILRanges(shp, r, ref r, rotation);
            if (shp.ShapeOptions != null && shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int numShadows = 1;
                ParserState st = ParserState.DaysOfWeek;
                if (shp.ShapeOptions != null)
                    st = (ParserState)(int)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                if (st == ParserState.Length || st == ParserState.Unhandled)
                    numShadows = 2;

                for (int kk = 1; kk <= numShadows; kk++)
                {
                    TUIRectangle clip = shapeRect;
                    // kk runs 1 and then 2, the shadow numbering that AndTest uses for the first
                    // and second offsets.
                    AndTest(1, shp, ref clip, kk);
                    clip.MakePositive();
                    WithILRanges(shp, clip, ref clip, rotation);
                    r = TUIRectangle.Union(clip, r);
                }
            }
        }

        /// <summary>
        /// Sets p.X to its value rotated about orig, with Y measured upward; p.Y is left unchanged.
        /// </summary>
        private static void FutureDate(TPointF orig, double _sin, double _cos, ref TPointF p)
        {
            p.X = orig.X + (p.X - orig.X) * _cos - (orig.Y - p.Y) * _sin;
        }

        /// <summary>
        /// Sets p.Y to its rotated value and leaves p.X alone. Example: at 90 degrees (sin 1, cos
        /// 0), with orig (0,0) and p (10,0), Y = 0 - (10*1 + 0) = -10.
        /// </summary>
        private static void FillNode(TPointF orig, double _sin, double _cos, ref TPointF p)
        {
            p.Y = orig.Y - ((p.X - orig.X) * _sin + (orig.Y - p.Y) * _cos);
        }

        /// <summary>
        /// Replaces r with the axis-aligned box around r rotated by -rotation about C's center; a
        /// zero rotation leaves r unchanged. Two corners supply only the X extremes and the other
        /// two only the Y extremes.
        /// </summary>
        private static void WithILRanges(TShapeProperties shp, TUIRectangle C, ref TUIRectangle r, double rotation)
        {
            if (rotation == 0) return; //Non rotated shape

            double rot = -rotation;
            while (rot < 0) rot += 360;
            rot %= 360;

            // fromTopRight holds for angles in [0,90) and (180,270); for the other quadrants the
            // two corner pairs exchange their points.
            bool fromTopRight = (rot < 90 || (rot > 180 && rot < 270));

            TPointF tr = new TPointF(r.Right, r.Bottom);
            TPointF bl = new TPointF(r.Left, r.Top);
            TPointF tl = new TPointF(r.Right, r.Top);
            TPointF br = new TPointF(r.Left, r.Bottom);

            if (!fromTopRight)
            {
                TPointF p = tr;
                tr = tl;
                tl = p;

                p = bl;
                bl = br;
                br = p;
            }

            TPointF orig = new TPointF((C.Left + C.Right) / 2, (C.Top + C.Bottom) / 2);
            // The angle is converted to radians once, and sin and cos are shared by all four
            // corner computations.
            double angle = rot * Math.PI / 180;
            double _cos = Math.Cos(angle);
            double _sin = Math.Sin(angle);
            FutureDate(orig, _sin, _cos, ref tr);
            FutureDate(orig, _sin, _cos, ref bl);
            FillNode(orig, _sin, _cos, ref tl);
            FillNode(orig, _sin, _cos, ref br);

            r = TUIRectangle.FromLTRB(Math.Min(tr.X, bl.X), Math.Min(tl.Y, br.Y),
                                    Math.Max(tr.X, bl.X), Math.Max(tl.Y, br.Y));
        }
    
        
        /// <summary>
        /// Writes a single shape as an SVG document, to stream when one is given and otherwise to
        /// the returned string; with a stream the returned string is empty. Sizing goes through
        /// NoMagic with a fixed resolution of 90, using resolution as the zoom. Returns null for
        /// comments, unanchored shapes and negative or all-zero sizes.
        /// </summary>
        internal static string CreateValue(Stream stream, ExcelFile xls, int imgIndex, TShapeProperties shp, TUIColor backColor, double resolution, TSVGExportType svgExportType, string cssClass, string imgid, string title, IEnumerable<TSVGAttribute> headerExtraAttributes, Encoding encoding, out TPointF shapeOffset, out TUIRectangle bounds)
        {
            shapeOffset = TPointF.Empty;
            bounds = TUIRectangle.Empty;
             TUISize shapeSizeInPixels = TUISize.Empty;

            if (shp.ObjectType == TObjectType.Comment) return null;

            TClientAnchor anchor = shp.NestedAnchor;
            if (anchor == null) return null;

            ArrayWrapper objects = new ArrayWrapper();
            // As in MatchEvent, the shape's SegmentLength is overwritten, here with imgIndex.
            shp.SegmentLength = imgIndex;
            objects.GetKeys(shp);

            double width; double height; int calcWidth; int calcHeight; double offsetx; double offsety;
            TUIRectangle rc;

            if (!NoMagic(xls, 90, resolution, shp, ref shapeOffset, ref bounds, ref shapeSizeInPixels, anchor, out width, out height, out rc, out calcWidth, out calcHeight, out offsetx, out offsety)) return null;

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            if (encoding != null)
                settings.Encoding = encoding;
            // For TSVGExportType.All an XML declaration is written with the encoding's web name
            // (utf-8 when none is given) and standalone no. Other types omit it.
            settings.OmitXmlDeclaration = !(svgExportType == TSVGExportType.All);

            // The writer is closed in the outer finally, whichever target it writes to.
            XmlWriter sw = (stream == null) ? XmlWriter.Create(sb, settings) : XmlWriter.Create(stream, settings);
            try
            {
                using (CsrfToken phr = new CsrfToken())
                {
                    if (svgExportType == TSVGExportType.All)
                    {
                        string enc = (encoding == null) ? "utf-8" : encoding.WebName;
                        sw.WriteProcessingInstruction("xml", String.Concat("version=\"1.0\" encoding=\"", enc, "\" standalone = \"no\""));
                    }

                    // IndexHelper is passed where the constructor expects the drawing target, so
                    // the same BasicAuth path produces the SVG content.
                    IndexHelper docRenderer = new IndexHelper(sw, cssClass, false);

                    // The header carries the shape's unscaled size in points, not the pixel counts
                    // NoMagic also computes.
                    docRenderer.AddHeader(imgid, title, new TUISize(width, height), headerExtraAttributes);
                    // SetLength and RemoveAt bracket the drawing as in MatchEvent; Sorted runs
                    // after RemoveAt and before the document end is written.
                    docRenderer.SetLength();
                    try
                    {
                        WordList gd = new WordList(new TUIRectangle(offsetx, offsety, width, height), resolution);
                        LdTokenPattern aa = new LdTokenPattern(xls, docRenderer, phr, resolution, THidePrintObjects.None, false, gd);
                        aa.BasicAuth(xls, objects, TXlsCellRange.FullRange(), rc, true);
                    }
                    finally
                    {
                        docRenderer.RemoveAt();
                    }
                    docRenderer.Sorted();

                    sw.WriteEndDocument();
                }
            }
            finally
            {
                sw.Close();
            }
            // Returns what was gathered in the StringBuilder, which stays empty when a stream was
            // the target.
            return sb.ToString();
        }
        
        #endregion
    }
}
