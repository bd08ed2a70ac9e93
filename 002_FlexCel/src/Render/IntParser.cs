/*
 * Renders the drawing objects of a sheet or a chart onto an IFlxGraphics canvas, and offers two
 * static entry points that render one object to a bitmap or to SVG. GetNodeSeq walks a list of
 * top-level shapes and calls DrawObject several times for each: a clipped pass, one or two shadow
 * passes that shift the bounds by the shadow settings, and a final pass that draws the shape, its
 * hyperlink area and its text. DrawObject computes bounds, pushes a rotation transform, dispatches
 * on shape type to drawer objects and recurses into group children. Comment text is looked up in a
 * map from comment object id to comment data, which AppendDigit builds unless the caller supplies
 * one. The exporters first size the output in ShouldHandle, including the extents of rotation and
 * shadows, and then run GetNodeSeq twice: once for comments and once for everything else.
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
    /// Draws the objects of a sheet or a chart into an IFlxGraphics canvas, and exports single objects to images or SVG.
    /// </summary>
    internal class IntParser
    {
        [Borrower]private readonly ExcelFile xls;
        private readonly IFlxGraphics Graphics;
        [Borrower]private readonly UdtSym RndMgr;
        private readonly double Scale;
        /// <summary>
        /// Flag set checked in GetNodeSeq: Images stops all drawing and Hyperlynks suppresses link
        /// areas.
        /// </summary>
        private readonly THidePrintObjects HideObjects;
        private readonly bool ChartEx;
        private readonly bool Roundtrip;
        /// <summary>
        /// Read once from the workbook here and handed to every drawer this class creates.
        /// </summary>
        private readonly bool PrintBlackAndWhite;
        /// <summary>
        /// Maps anchors to canvas coordinates and places comments; it is also passed to the text
        /// layout call and to the list, combo, spinner and scroll bar drawers.
        /// </summary>
        private readonly SetHandler arrange;
        /// <summary>
        /// Handed to BusyLock drawers in place of the partial rect; the exporters set it to the
        /// computed output size in points.
        /// </summary>
        private readonly TUIRectangle BaseRect;
        /// <summary>
        /// Keyed by the comment object id that AppendDigit reads from the comment properties.
        /// </summary>
        private readonly Dictionary<int, NamedNode> Comments;

        /// <summary>
        /// aScale multiplies every point value derived from shape options here, such as shadow
        /// offsets and text margins.
        /// </summary>
        internal IntParser(ExcelFile aXls, IFlxGraphics aGraphics, UdtSym aRndMgr, double aScale, THidePrintObjects aHideObjects, bool ExpectedCharting, bool aRoundtrip, SetHandler Arrange, TUIRectangle baseRect, Dictionary<int, NamedNode> comments)
        {
            xls = aXls;
            Graphics = aGraphics;
            RndMgr = aRndMgr;
            Scale = aScale;
            HideObjects = aHideObjects;
            ChartEx = ExpectedCharting;
            Roundtrip = aRoundtrip;
            PrintBlackAndWhite = aXls.PrintBlackAndWhite;
            arrange = Arrange;
            BaseRect = baseRect;
            // With no map from the caller one is built from the workbook, and it stays empty
            // unless comments print as displayed. A map that is passed in is the same dictionary
            // object, not a copy, so the caller and this instance share it.
            if (comments == null)
            {
                Comments = new Dictionary<int, NamedNode>();
                AppendDigit(aXls, Comments);
            }
            else
                Comments = comments;
		}

        /// <summary>
        /// Draws every entry of anc in order. Shapes with a child anchor (CONFUSED set) are placed
        /// against childAnchorRect, all others against rect. commentsPass chooses whether this call
        /// draws only comments or only non-comments, so a complete render needs two calls.
        /// </summary>
        public void GetNodeSeq(IEmbeddedObjects objects, AppBase anc, TXlsCellRange visibleObjects, TUIRectangle childAnchorRect, TUIRectangle rect, bool includeNonPrintable, bool commentsPass)
        {
            // Returning here hides every object, comments and charts included, for this call.
            if ((HideObjects & THidePrintObjects.Images) != 0) return;

            for (int i = 0; i < anc.StartsWithAny; i++)
            {
                var sp = anc[i];
                // PropertyCustom holds the index the callers assigned before queuing the shape; it
                // travels down as the layer argument.
                int Lindex = sp.PropertyCustom;
                TUIRectangle Rbase = sp.CONFUSED == null ? rect : childAnchorRect;
                // Non-printable objects are drawn only when includeNonPrintable is set; invisible
                // ones never are.
                if ((sp.Print || includeNonPrintable) && sp.Visible && ShouldDraw(sp, commentsPass))
                {
                    // Each drawn object is wrapped in a begin/end tag pair; charts get a tag kind
                    // of their own.
                    Graphics.TagContentBegin(SelectTag(sp.ObjectType), sp.GetAlternateText());
                    // SaveBounceState is set by the clipped first pass when it saves the graphics
                    // state, and the finally below restores it. SaveState serves the later passes,
                    // which use no clipping, so it stays false.
                    bool SaveBounceState = false;
                    bool SaveState = false;
                    try
                    {
                        // This drawMode instance is shared by the next three calls, and DrawObject
                        // may rewrite its StartObject, so it is set again before each later pass.
                        var drawMode = new WackyPerson(TypeNameList.EncMap, 1);
                        // First pass, with Exclude clipping. The shape itself is drawn here only
                        // when it has a shadow flagged as obscured; group children are still
                        // visited with the same mode.
                        DrawObject(objects, Lindex, sp, visibleObjects, Rbase, drawMode, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref SaveBounceState, includeNonPrintable, false);

                        // Shadow mode: with no clipping, DrawObject moves the bounds to the shadow
                        // position through ReadSymbolFile.
                        drawMode.StartObject = TypeNameList.HasAggregate;
                        // Used when the shape has no options, which means a single shadow.
                        CustomAssert shadowType = CustomAssert.SnSectionHdr;
                        if (sp.ShapeOptions != null)
                            shadowType = (CustomAssert)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                        // For these two shadow types a second shadow is drawn first, with
                        // EnabledDefault 2 so ReadSymbolFile reads the second offsets; the primary
                        // shadow follows and paints over it.
                        if (shadowType == CustomAssert.DbPathEnv || shadowType == CustomAssert.Configurator)
                        {
                            drawMode.EnabledDefault = 2;
                            DrawObject(objects, Lindex, sp, visibleObjects, Rbase, drawMode, TClippingStyle.None, TUIRectangle.Empty, false, ref SaveState, includeNonPrintable, false);
                        }

                        // Primary shadow pass; a shape without a shadow gets no bounds in this
                        // mode and draws nothing.
                        drawMode.EnabledDefault = 1;
                        DrawObject(objects, Lindex, sp, visibleObjects, Rbase, drawMode, TClippingStyle.None, TUIRectangle.Empty, false, ref SaveState, includeNonPrintable, false);
                    }
                    finally //always restore. aborting the render may leave the graphics in an incorrect state.
                    {
                        if (SaveBounceState) Graphics.RestoreState();
                    }

                    // The final pass uses a fresh mode and draws the shape, its text and, unless
                    // hyperlinks are hidden, its link area.
                    bool doHyperLinks = ((HideObjects & THidePrintObjects.Hyperlynks) == 0);
                    DrawObject(objects, Lindex, sp, visibleObjects, Rbase, new WackyPerson(TypeNameList.IsRootClass, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref SaveState, includeNonPrintable, doHyperLinks);

                    Graphics.TagContentEnd();
                }
            }
        }

        /// <summary>
        /// Splits objects between the two GetNodeSeq calls. Non-comments draw only when
        /// commentsPass is false; comments draw only when it is true and the workbook prints
        /// comments as displayed, so with any other print setting comments never appear.
        /// </summary>
        private bool ShouldDraw(TShapeProperties sp, bool commentsPass)
        {
            if (sp.ObjectType != TObjectType.Comment) return !commentsPass;
            if (!commentsPass) return false;
            if (xls.PrintComments != TPrintComments.AsDisplayed) return false;

            return true;
        }

        /// <summary>
        /// Charts get one content tag kind and every other object type gets the other.
        /// </summary>
        private ActionManager SelectTag(TObjectType objectClassName)
        {
            switch (objectClassName)
            {
                case TObjectType.Chart: return ActionManager.CDataName;
                default: return ActionManager.GetHttpContext;
            }
        }

        /// <summary>
        /// Computes the shape's canvas bounds and its rotation angle. Inside a group the bounds
        /// come from parentRect, the group's own rect, and the shape always counts as visible;
        /// outside a group they come from the anchor, which can reject the shape as outside the
        /// visible range. rotated and flipped are reported only for visible shapes.
        /// </summary>
        private void GetShapeBounds(TXlsCellRange visibleObjects, TUIRectangle rect, TShapeProperties sp, TUIRectangle parentRect,
            bool inGroup, out TUIRectangle Rshape, out double effAngle, out bool isVisible, out bool rotated,
            out bool flipped)

        {
            rotated = false;
            flipped = false;
            Rshape = new TUIRectangle();
            effAngle = 0.0;
            if (sp.ShapeOptions != null)
            {
	            effAngle = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0.0);
	            // XOR: the angle is negated when exactly one flip is set; two flips leave it
	            // unchanged.
	            if (sp.FlipH ^ sp.FlipV) effAngle = -effAngle;
            }
            isVisible = false;
            if (sp.Anchor != null)
            {
                if (inGroup)
                {
                    isVisible = true;
	                Rshape = parentRect;
	                Rshape = sp.Anchor.CalcChildRect(Rshape);
	                SwapIfRotated(ref Rshape, effAngle);
                }
                else
                {
                    isVisible = GetAnchorRect(sp.Anchor, sp.CONFUSED, visibleObjects, rect, effAngle, out Rshape);
                }
	        }
	        if (isVisible)
	        {
                if (effAngle != 0)
                    rotated = true;
                if (sp.FlipH || sp.FlipV)
                    flipped = true;
	        }
        }

        //If the angle is nearer to 90 or 270 degrees, swaps width and height around the center. Returns true if it did.
        private static bool SwapIfRotated(ref TUIRectangle rect, double Angle)
        {
	        double alpha = Angle;
	        // Adds full turns until the angle is not negative; the modulo then folds angles of 360
	        // or more into [0,360).
	        for (; alpha < 0; alpha += 360.0);
	        alpha %= 360.0; 
	
	        // Example: angle -90 normalizes to 270, which lies in the swap range, so a 100x40 rect
	        // at (0,0) becomes 40x100 at (30,-30) and keeps its center at (50,20). Angles of
	        // exactly 135, 315, 0 or 180 are not swapped.
	        if ((alpha >= 45.0 && alpha < 135.0) ||
		        (alpha >= 225.0 && alpha < 315.0)) 
	        {
		        double cx = rect.X + rect.Width/2.0;
		        double cy = rect.Y + rect.Height/2.0;
		        double cw = rect.Width/2.0;
		        double ch = rect.Height/2.0;
		        rect.X = cx - ch;
		        rect.Y = cy - cw;
		        double tmp = rect.Width;
		        rect.Width = rect.Height;
		        rect.Height = tmp;
		        return true;
	        } 
	        else
		        return false;
        }

        /// <summary>
        /// Returns false, with Rshape empty, only when a cell-anchored shape lies wholly outside
        /// visibleObjects. Chart-anchored shapes are never rejected: their edges are fractions of
        /// partialRect, taken from the child anchor when there is one and otherwise from Col/Row
        /// values in 1/4000 units.
        /// </summary>
        private bool GetAnchorRect(TClientAnchor anchor, TChildAnchor childAnchor, TXlsCellRange visibleObjects, TUIRectangle partialRect,
            double Angle, out TUIRectangle Rshape)
        {
	        Rshape = TUIRectangle.Empty;
	        TClientAnchor a = anchor;
	        if (a.ChartCoords) 
	        {
                if (childAnchor != null)
                {
	                Rshape = TUIRectangle.FromLTRB
	                (
		                partialRect.Left + partialRect.Width * childAnchor.Dx1,
		                partialRect.Top + partialRect.Height * childAnchor.Dy1,
		                partialRect.Left + partialRect.Width * childAnchor.Dx2,
		                partialRect.Top + partialRect.Height * childAnchor.Dy2
	                );
                }
                else
                {
	                Rshape = TUIRectangle.FromLTRB
	                (
		                partialRect.Left + partialRect.Width * a.Col1/4000.0,
		                partialRect.Top + partialRect.Height * a.Row1/4000.0,
		                partialRect.Left + partialRect.Width * a.Col2/4000.0,
		                partialRect.Top + partialRect.Height * a.Row2/4000.0
	                );
                }
	        } 
	        else 
	        {
	            //Make sure the shape is visible
	            if (a.Col1 > visibleObjects.Right || a.Row1 > visibleObjects.Bottom) return false; 
	            // A shape is dropped only when it starts past the right or bottom edge or ends
	            // before the left or top edge; partial overlaps go on to be drawn.
	            if (a.Col2 <  visibleObjects.Left || a.Row2 < visibleObjects.Top) return false; 

                // Cell coordinates are turned into canvas points by the layout helper.
                Rshape = arrange.GetLocalized(visibleObjects, partialRect, a);
	        }

            // Both anchor kinds go through the child-rect step and then the near-90-degree swap.
            Rshape = anchor.CalcChildRect(Rshape);
	        SwapIfRotated(ref Rshape, Angle);

	        return true;
        }

        /// <summary>
        /// Saves the transform and then rotates by -effAngle and mirrors around the rect's center.
        /// Callers pair it with ResetTransform in a finally. DrawObject passes no flips, so it gets
        /// rotation only; the group branch passes the group's flips.
        /// </summary>
        private void ApplyTransform(TUIRectangle Rshape, double effAngle, bool isFlipH, bool isFlipV)
        {
            Graphics.SaveTransform();

            double cx = (Rshape.Left + Rshape.Right) / 2.0;
            double cy = (Rshape.Top + Rshape.Bottom) / 2.0;

            if (effAngle != 0)
                Graphics.Rotate(cx, cy, -effAngle);

	        if (isFlipH) 
	        {
                if (isFlipV)
                    Graphics.Scale(cx, cy, -1f, -1f);
                else
                    Graphics.Scale(cx, cy, -1f, 1f);
	        } 
	        else if (isFlipV)
            {
                Graphics.Scale(cx, cy, 1f, -1f);
	        }
        }

        /// <summary>
        /// Maps all four corners through the current canvas transform and returns their
        /// axis-aligned bounding box, so under rotation the link area covers the whole drawn shape.
        /// </summary>
        private static TUIRectangle TransformedBounds(TUIRectangle Rshape, IFlxGraphics Graphics)
        {
            TPointF p1 = Graphics.Transform(new TPointF(Rshape.Left, Rshape.Top));
            TPointF p2 = Graphics.Transform(new TPointF(Rshape.Right, Rshape.Top));
            TPointF p3 = Graphics.Transform(new TPointF(Rshape.Left, Rshape.Bottom));
            TPointF p4 = Graphics.Transform(new TPointF(Rshape.Right, Rshape.Bottom));
            double R1 = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double R2 = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            double S1 = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double S2 = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            return TUIRectangle.FromLTRB(R1, S1, R2, S2);

        }

        /// <summary>
        /// Moves and resizes Rshape in place to the shadow's rect. Offsets are stored in EMUs,
        /// 12700 per point, and are then multiplied by scale. When an outer shadow effect exists it
        /// alone decides the result and multiply is ignored. ShapeOptions must be non-null, since
        /// it is read first.
        /// </summary>
        internal static void ReadSymbolFile(double scale, TShapeProperties sp, ref TUIRectangle Rshape, int multiply)
        {
            CustomAssert shadowType = (CustomAssert)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
            if (sp.ShapeEffects != null && sp.ShapeEffects.HasOuterShadowEffect())
            {
                double dir = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
                // Example: a distance of 38100 is 3 points; at direction 0 and scale 1 the shadow
                // moves 3 right and 0 down.
                double dist = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / 12700.0;
                double hscale = sp.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
                double vscale = sp.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;

                // Scaling is about the center: width 100 with hscale 0.8 adds 10 to X and leaves
                // width 80, so each side moves in by 10.
                Rshape.X += Math.Cos(dir * Math.PI / 180.0) * dist * scale + (1 - hscale) * Rshape.Width / 2;
                Rshape.Y += Math.Sin(dir * Math.PI / 180.0) * dist * scale + (1 - vscale) * Rshape.Height / 2;
                Rshape.Width *= hscale;
                Rshape.Height *= vscale;
                return;
            }

            // Without stored offsets both axes default to 25400, which is 2 points right and down.
            int offx = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int offy = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);
            if (multiply == 2)
            {
                if (shadowType == CustomAssert.DbPathEnv || shadowType == CustomAssert.Configurator)
                {
                    // The second shadow defaults to the mirror image of the first offset.
                    offx = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offx);
                    offy = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offy);
                }
            }

            // This type can also scale the shadow. Unless the origin option is -0.5, the size
            // change is added to the offset, so the right and bottom edges stay put; at -0.5 the
            // left and top edges stay put. Example: width 100 at 0.8 adds 20 to X.
            if (shadowType == CustomAssert.Waiting)
            {
                double scaleXToX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double scaleYToY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

                double ofx = offx / 12700.0 * scale;
                double ofy = offy / 12700.0 * scale;

                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5)
                    ofx += Rshape.Width * (1 - scaleXToX);
                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5)
                    ofy += Rshape.Height * (1 - scaleYToY);

                Rshape.X += ofx;
                Rshape.Y += ofy;
                Rshape.Width *= scaleXToX;
                Rshape.Height *= scaleYToY;
            }
            else
            {
                Rshape.X += offx / 12700.0 * scale;
                Rshape.Y += offy / 12700.0 * scale;
            }



        }

        /// <summary>
        /// Draws one shape for one pass and then recurses into its group children.
        /// drawMode.StartObject selects the pass: IsRootClass draws the shape, link and text, and
        /// other values draw shadows. Saved is shared with the caller and with every child call, so
        /// a clipped pass saves the graphics state at most once and the caller restores it.
        /// parentRect and inGroup carry a group's rect down to its children.
        /// </summary>
        private void DrawObject(IEmbeddedObjects Chart, int CurrentLayer, TShapeProperties sp, TXlsCellRange visibleObjects, TUIRectangle partialRect, WackyPerson drawMode,
            TClippingStyle ClippingStyle, TUIRectangle parentRect, bool inGroup, ref bool Saved, bool includeNonPrintable, bool doHyperLinks)
        {
            TUIRectangle Rshape = new TUIRectangle(0, 0, 0, 0);
            TUIRectangle RShapeDest;
            bool isVisible = false;
            double effAngle = 0;
            bool rotated = false;
            bool flipped = false;
            bool drawShape = true;

            // In the final pass bounds are always computed; in shadow passes only for shapes with
            // a shadow, otherwise isVisible stays false and only the children are visited.
            if (drawMode.StartObject == TypeNameList.IsRootClass || sp.HasShadow())
                GetShapeBounds(visibleObjects, partialRect, sp, parentRect, inGroup, out Rshape, out effAngle, out isVisible, out rotated, out flipped);

            if (isVisible && drawMode.StartObject != TypeNameList.IsRootClass)
            {
                // Only unclipped passes move the bounds to the shadow position; the Exclude pass
                // keeps the shape's own bounds.
                if (ClippingStyle == TClippingStyle.None)
                    ReadSymbolFile(Scale, sp, ref Rshape, drawMode.EnabledDefault);

                // An obscured shadow is drawn in every non-final pass, the Exclude pass included,
                // and this writes EncMap into the shared drawMode. Any other shadow is drawn only
                // in unclipped passes.
                if (sp.ShapeOptions != null && IsShadowObscured(sp))
                {
                    drawMode.StartObject = TypeNameList.EncMap;
                }
                else
                {
                    drawShape = ClippingStyle == TClippingStyle.None;
                }
            }

            // Only rotation becomes a canvas transform here; flips are not applied at this point.
            if (rotated)
                ApplyTransform(Rshape, effAngle, false, false);
            // A drawer may return a different rect that replaces this one; CreateTypeList places
            // the text in it.
            RShapeDest = Rshape;

            try
            {
                if (isVisible && drawShape)
                {
                    // The first clipped draw saves the graphics state; later objects in the same
                    // pass find Saved true and skip the save.
                    if (!Saved && ClippingStyle != TClippingStyle.None)
                    {
                        Saved = true;
                        Graphics.SaveState();
                    }

                    // SmartArt types form one contiguous range of shape types and get their own
                    // drawer; CreateTypeList also skips their text.
                    if ((sp.ShapeType >= TShapeType.SmartArtLinear && sp.ShapeType <= TShapeType.SmartArtContinous3DCycle))
                    {
                        new AuthInfo(Graphics, xls, sp, drawMode, Rshape, partialRect, Scale, ClippingStyle, ChartEx, Roundtrip, PrintBlackAndWhite).RenameFolder();
                    }

                    else if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.ParentTreeView != null)
                    {
                        // Shapes with a ParentTreeView, other than picture frames and host
                        // controls, use a drawer that returns the destination rect.
                        RShapeDest = new DestItem(Graphics, xls, sp, drawMode, Rshape, partialRect, Scale, ClippingStyle, ChartEx, Roundtrip, PrintBlackAndWhite).SetBreakpoints();
                    }
                    else //Not a shape
                    {
                        // Every remaining object goes through the shape-type switches, which set
                        // RShapeDest.
                        DrawNonShape(Chart, CurrentLayer, sp, drawMode, ClippingStyle, includeNonPrintable, visibleObjects, partialRect, ref Rshape, ref RShapeDest);
                    }

                    // Link areas are added only in the final pass, and only for links outside the
                    // current workbook with a non-empty URL. The area is the transformed box of
                    // Rshape, so it follows the rotation.
                    if (doHyperLinks && drawMode.StartObject == TypeNameList.IsRootClass)
                    {
                        THyperLink hl = ((THyperLink)sp.ShapeOptions.AsHyperLink(xls, TShapeOption.pihlShape, null));
                        if (hl != null)
                        {
                                TUIRectangle rect = TransformedBounds(Rshape, Graphics);
                                if (hl.LinkType != THyperLinkType.CurrentWorkbook && !string.IsNullOrEmpty(hl.FullUrl))
                                    Graphics.AddHyperlink(rect.X, rect.Y, rect.Width, rect.Height, hl.FullUrl, hl.Hint);
                        }
                    }
                }

                // Child 1 is read only to find the group's own bounds, and only when its type is
                // Undefined; it then becomes the parent rect for the rest. Drawing starts at child
                // 2, so child 1 is never drawn here.
                if (sp.ChildrenCount > 0)
                {
                    TUIRectangle childRect;
                    bool childVisible = false;
                    double childAngle = 0;
                    bool childRotated = false;
                    bool childFlipped = false;
                    try
                    {
                        if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.Undefined)
                        {
                            // Uses this shape's incoming parentRect, so nested groups chain their
                            // rects downward.
                            GetShapeBounds(visibleObjects, partialRect, sp.Children(1), parentRect, inGroup, out childRect, out childAngle, out childVisible, out childRotated, out childFlipped);
                            // Unlike the shape's own transform, this one includes the group's
                            // flips, so every child is mirrored with the group.
                            if (childRotated || childFlipped)
                                ApplyTransform(childRect, childAngle, sp.Children(1).FlipH, sp.Children(1).FlipV);
                            parentRect = childRect;
                            inGroup = true;
                        }
                        for (int i = 2; i <= sp.ChildrenCount; i++)
                        {
                            TShapeProperties Child = sp.Children(i);
                            // Children share drawMode, clipping style and Saved with their parent,
                            // so each pass covers the whole group tree.
                            DrawObject(Chart, CurrentLayer, Child, visibleObjects, partialRect, drawMode, ClippingStyle, parentRect, inGroup, ref Saved, includeNonPrintable, doHyperLinks);
                        }
                    }
                    finally //always reset. aborting the render may leave the graphics in an incorrect state.
                    {
                        if (childRotated || childFlipped)
                            Graphics.ResetTransform();
                    }
                }


                //Text that rotates with the shape is drawn while the transform is active.
                if (isVisible && drawMode.StartObject == TypeNameList.IsRootClass && sp.RotateTextWithShape)
                {
                    // The text goes into RShapeDest, which a drawer may have changed from the
                    // shape bounds.
                    CreateTypeList(sp,
                             RShapeDest);
                }
            }
            finally //always reset. aborting the render may leave the graphics in an incorrect state.
            {
                if (rotated)
                    Graphics.ResetTransform();
            }


            //Text that must not be transformed.
            if (isVisible && drawMode.StartObject == TypeNameList.IsRootClass && !sp.RotateTextWithShape)
            {

                // Drawn after this shape's rotation has been reset, so this text is not turned
                // with the shape.
                CreateTypeList(sp,
                         RShapeDest);
            }
        }


        private bool IsShadowObscured(TShapeProperties Property)
        {
            return Property.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        /// <summary>
        /// Creates one BusyLock per shape, built with BaseRect rather than partialRect, and tries
        /// the basic shape switch first; DrawOtherShape handles every type it leaves.
        /// </summary>
        private void DrawNonShape(IEmbeddedObjects Sheet, int CurrentLayer, TShapeProperties sp, WackyPerson drawMode, TClippingStyle ClippingStyle, bool includeNonPrintable, TXlsCellRange visibleObjects, TUIRectangle partialRect, ref TUIRectangle Rshape, ref TUIRectangle RShapeDest)
        {
            var Drawer = new BusyLock(Graphics, xls, sp, drawMode, Rshape, BaseRect, Scale, ClippingStyle, ChartEx, Roundtrip, PrintBlackAndWhite);
            if (DrawBasicShape(Sheet, Drawer, CurrentLayer, includeNonPrintable, visibleObjects, partialRect, ref RShapeDest))
                return;

            DrawOtherShape(Sheet, Drawer, CurrentLayer, includeNonPrintable, ref RShapeDest);
        }

        /// <summary>
        /// Returns false only for shape types not listed, so the caller moves on to DrawOtherShape.
        /// Picture frames and the rectangle-like types leave RShapeDest as it was.
        /// </summary>
        private bool DrawBasicShape(IEmbeddedObjects Sheet, BusyLock Drawer, int CurrentLayer, bool includeNonPrintable, TXlsCellRange visibleObjects, TUIRectangle partialRect, ref TUIRectangle RShapeDest)
        {
            // CanvasSize holds the shape type the drawer dispatches on.
            switch (Drawer.CanvasSize)
            {
                case TShapeType.PictureFrame:
                    Drawer.AnalyzeMethod(Sheet, CurrentLayer, true);
                    break;
                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    Drawer.AutoScrollTest();
                    // Comments are drawn by this branch and then go through PlaceComment.
                    if (Drawer.FakeControl != null && Drawer.FakeControl.ObjectType == TObjectType.Comment)
                        PlaceComment(visibleObjects, partialRect, Drawer);
                    break;
                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    RShapeDest = Drawer.ReadTypeSpec();
                    break;
                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    RShapeDest = Drawer.KillOperation();
                    break;
                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    RShapeDest = Drawer.SkipShouldSkip();
                    break;
                case TShapeType.RightTriangle:
                    RShapeDest = Drawer.GetTimeSpan();
                    break;
                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    RShapeDest = Drawer.GetFavorites();
                    break;
                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    RShapeDest = Drawer.BinaryFold();
                    break;
                // Some flowchart types share a basic shape's drawer and differ only in the numeric
                // argument, as with 5400 and 4320 here.
                case TShapeType.Parallelogram:
                    RShapeDest = Drawer.TryCreateJoin(5400);
                    break;
                case TShapeType.FlowChartInputOutput:
                    RShapeDest = Drawer.TryCreateJoin(4320);
                    break;
                case TShapeType.Trapezoid:
                    RShapeDest = Drawer.EmitEvents(5400, false);
                    break;
                case TShapeType.FlowChartManualOperation:
                    RShapeDest = Drawer.EmitEvents(4320, false);
                    break;
                case TShapeType.Octagon:
                    RShapeDest = Drawer.SetCairoColor();
                    break;
                case TShapeType.Hexagon:
                    RShapeDest = Drawer.SetOffset(5400);
                    break;
                case TShapeType.FlowChartPreparation:
                    RShapeDest = Drawer.SetOffset(4320);
                    break;
                case TShapeType.Pentagon:
                    RShapeDest = Drawer.BeforeStart();
                    break;
                case TShapeType.Plus:
                    RShapeDest = Drawer.TestType();
                    break;

                case TShapeType.Can:
                    RShapeDest = Drawer.ExecuteScalar(true);
                    break;
                case TShapeType.FlowChartMagneticDisk:
                    RShapeDest = Drawer.ExecuteScalar(false);
                    break;


                case TShapeType.Cube:
                    RShapeDest = Drawer.RemoveStart();
                    break;
                case TShapeType.Bevel:
                    RShapeDest = Drawer.IsArray();
                    break;

                case TShapeType.FoldedCorner:
                    RShapeDest = Drawer.EndRead();
                    break;
                case TShapeType.SmileyFace:
                    RShapeDest = Drawer.TestMoveLeft();
                    break;

                case TShapeType.Donut:
                    RShapeDest = Drawer.PossibleNames();
                    break;
                case TShapeType.NoSmoking:
                    RShapeDest = Drawer.UpdateMessage();
                    break;

                case TShapeType.Heart:
                    RShapeDest = Drawer.GetTeamAdmins();
                    break;
                case TShapeType.LightningBolt:
                    RShapeDest = Drawer.ReleaseObject();
                    break;
                case TShapeType.Sun:
                    RShapeDest = Drawer.GetDefault();
                    break;
                case TShapeType.Moon:
                    RShapeDest = Drawer.AbortCopyImpl();
                    break;
                case TShapeType.Arc:
                    RShapeDest = Drawer.AsDynamic();
                    break;
                // Bracket pairs share the rounded-rectangle drawer.
                case TShapeType.BracketPair:
                    RShapeDest = Drawer.ReadTypeSpec();
                    break;
                case TShapeType.Plaque:
                    RShapeDest = Drawer.ToUInt32LE();
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Acts only in the final pass and only for comments present in the map. The layout helper
        /// gets the two values stored for the comment and may return no position, in which case
        /// nothing else happens.
        /// </summary>
        private void PlaceComment(TXlsCellRange visibleObjects, TUIRectangle rect, BusyLock Drawer)
        {
            if (Drawer.NotInheritable.StartObject != TypeNameList.IsRootClass) return;

            NamedNode cn;
            if (Comments == null || !Comments.TryGetValue(Drawer.FakeControl.Commit, out cn))
                return;

            TPointF? position = arrange.TryHandleCut(visibleObjects, rect, cn.SystemCore, cn.CommandErase);
            if (!position.HasValue) return;

            Drawer.Example2(rect, position.Value);
        }

        /// <summary>
        /// Covers callouts, arrows, stars, the remaining flowchart symbols and host controls; any
        /// other type goes to the default drawer, so every type reaches a drawer.
        /// </summary>
        private void DrawOtherShape(IEmbeddedObjects Sheet, BusyLock Drawer, int CurrentLayer, bool includeNonPrintable, ref TUIRectangle RShapeDest)
        {
            switch (Drawer.CanvasSize)
            {
                case TShapeType.WedgeRectCallout:
                    RShapeDest = Drawer.IsSameDate(false);
                    break;
                case TShapeType.WedgeRRectCallout:
                    RShapeDest = Drawer.IsSameDate(true);
                    break;
                case TShapeType.WedgeEllipseCallout:
                    RShapeDest = Drawer.KillOperation();
                    break;
                case TShapeType.Arrow:
                    RShapeDest = Drawer.ReceiveAsync(false);
                    break;
                case TShapeType.LeftArrow:
                    RShapeDest = Drawer.ReceiveAsync(true);
                    break;
                case TShapeType.UpArrow:
                    RShapeDest = Drawer.OnScriptError(true);
                    break;
                case TShapeType.DownArrow:
                    RShapeDest = Drawer.OnScriptError(false);
                    break;
                case TShapeType.LeftRightArrow:
                    RShapeDest = Drawer.PageData();
                    break;
                case TShapeType.UpDownArrow:
                    RShapeDest = Drawer.EventCallTest();
                    break;
                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    RShapeDest = Drawer.GetCurrentChar();
                    break;
                case TShapeType.NotchedRightArrow:
                    RShapeDest = Drawer.OnLostFocus();
                    break;
                case TShapeType.StripedRightArrow:
                    RShapeDest = Drawer.OnCrashOnly();
                    break;
                case TShapeType.HomePlate:
                    RShapeDest = Drawer.CanDeserialize();
                    break;
                case TShapeType.Chevron:
                    RShapeDest = Drawer.GetParameters();
                    break;
                case TShapeType.Seal4:
                    // All star types share one drawer and differ only in their two arguments.
                    RShapeDest = Drawer.WaitForFlush(1, 8000);
                    break;
                case TShapeType.Seal8:
                    RShapeDest = Drawer.WaitForFlush(2, 2800);
                    break;
                case TShapeType.Seal16:
                    RShapeDest = Drawer.WaitForFlush(4, 2800);
                    break;
                case TShapeType.Seal24:
                    RShapeDest = Drawer.WaitForFlush(6, 2800);
                    break;
                case TShapeType.Seal32:
                    RShapeDest = Drawer.WaitForFlush(8, 2800);
                    break;
                case TShapeType.Star:
                    RShapeDest = Drawer.GetHeaderSize();
                    break;
                case TShapeType.IrregularSeal1:
                    RShapeDest = Drawer.StaticMembers();
                    break;
                case TShapeType.IrregularSeal2:
                    RShapeDest = Drawer.ResetBatch();
                    break;

                case TShapeType.FlowChartTerminator:
                    RShapeDest = Drawer.WriteInt();
                    break;
                case TShapeType.FlowChartManualInput:
                    RShapeDest = Drawer.TryGetHeader();
                    break;
                case TShapeType.FlowChartPunchedCard:
                    RShapeDest = Drawer.GetArgument();
                    break;
                case TShapeType.FlowChartSummingJunction:
                    RShapeDest = Drawer.TomorrowAt();
                    break;
                case TShapeType.FlowChartOr:
                    RShapeDest = Drawer.UpdateFolders();
                    break;
                case TShapeType.FlowChartCollate:
                    RShapeDest = Drawer.ArrayByte();
                    break;
                case TShapeType.FlowChartSort:
                    RShapeDest = Drawer.AddDetails();
                    break;
                case TShapeType.FlowChartMerge:
                    RShapeDest = Drawer.GetGrantUrl();
                    break;

                case TShapeType.FlowChartOnlineStorage:
                    RShapeDest = Drawer.InsertMessage();
                    break;
                case TShapeType.FlowChartDelay:
                    RShapeDest = Drawer.TestAsBoolean();
                    break;
                case TShapeType.FlowChartOffpageConnector:
                    RShapeDest = Drawer.ForChild();
                    break;
                case TShapeType.FlowChartDisplay:
                    RShapeDest = Drawer.ParseOn();
                    break;

                case TShapeType.FlowChartPredefinedProcess:
                    RShapeDest = Drawer.SetSelected();
                    break;
                case TShapeType.FlowChartInternalStorage:
                    RShapeDest = Drawer.CopyDatabase();
                    break;
                case TShapeType.HostControl:
                    // Host controls dispatch on the control's object type instead of its shape
                    // type.
                    RShapeDest = DrawHostControl(Sheet, Drawer, CurrentLayer, RndMgr, includeNonPrintable);
                    break;
                default:
                    RShapeDest = Drawer.NoValueLoose();
                    break;
            }
        }

        /// <summary>
        /// Returns the rect that the text step later uses. Charts are rendered recursively through
        /// TestFindOne, using a pool built from this drawer. Labels widen the drawer's rect by 2 *
        /// Scale on each axis, for example 3 points at Scale 1.5.
        /// </summary>
        private TUIRectangle DrawHostControl(IEmbeddedObjects chart, BusyLock Drawer, int CurrentLayer, UdtSym rndMgr, bool includeNonPrintable)
        {
            switch (Drawer.FakeControl.ObjectType)
            {
                case TObjectType.Chart:
                    // BusyLock must convert to HslFunction for this cast.
                    TestFindOne(new BufferPool((HslFunction)Drawer), CurrentLayer, rndMgr, includeNonPrintable);
                    return Drawer.Nickname;
                case TObjectType.CheckBox:
                    Drawer.AnalyzeMethod(chart, CurrentLayer, false);
                    return Drawer.MarkReachable(CurrentLayer);
                case TObjectType.OptionButton:
                    Drawer.AnalyzeMethod(chart, CurrentLayer, false);
                    return Drawer.FetchHostKey(CurrentLayer);
                case TObjectType.GroupBox:
                    return Drawer.GetAccessor(CurrentLayer);
                case TObjectType.Button:
                    return Drawer.OnPostShutdown();
                case TObjectType.ComboBox:
                    return Drawer.MyExCommand(CurrentLayer, RndMgr, arrange);
                case TObjectType.ListBox:
                    return Drawer.PullAll(CurrentLayer, RndMgr, arrange);
                case TObjectType.Spinner:
                    return Drawer.RemoveAll(CurrentLayer, RndMgr, arrange);
                case TObjectType.ScrollBar:
                    return Drawer.ShowLocalFile(CurrentLayer, RndMgr, arrange);
                case TObjectType.Label:
                    TUIRectangle r = Drawer.Nickname;
                    double marginAdd = 2 * Scale;
                    return new TUIRectangle(r.Left, r.Top, r.Width + marginAdd, r.Height + marginAdd);
                default:
                    Drawer.AnalyzeMethod(chart, CurrentLayer, true);
                    return Drawer.Nickname;
            }
        }

        /// <summary>
        /// Renders the objects inside a chart.
        /// </summary>
        public void TestFindOne(BufferPool pool, int CurrentLayer, UdtSym rndMgr, bool includeNonPrintable)
        {
            // Does nothing for a missing chart or one with no series. Each chart object gets its
            // 1-based index as PropertyCustom before it is queued, and the list is drawn with
            // GetNodeSeq against the chart itself, so objects inside the chart go through the same
            // passes. Only the non-comment pass runs.
            ExcelChart Chart = pool.BaseCommit.GetChart(CurrentLayer, pool.FakeControl.ObjectPathAbsolute);
            if (Chart == null || Chart.SeriesCount == 0)
                return;

            pool.AsSucceeded(Chart, rndMgr);
            AppBase anc = new AppBase();
            for (int i = 1; i <= Chart.ObjectCount; i++)
            {
                TShapeProperties sp = Chart.GetObjectProperties(i, true);
                sp.PropertyCustom = i;
                anc.QnATests(sp);
            }

            // The visible range is a single cell; shapes with ChartCoords are placed inside the
            // chart rects and are never checked against it.
            if (anc.StartsWithAny > 0)
                GetNodeSeq(Chart, anc,
                    new TXlsCellRange(1, 1, 1, 1),
                    pool.Nickname,
                    pool.HasParameters(),
                    includeNonPrintable, false);
        }

        internal void CreateTypeList(TShapeProperties sp, TUIRectangle Rshape)
        {
            // Draws the shape's text into Rshape minus the text margins. A shape without text
            // returns here unless it is a comment, whose text comes from the comment map. The
            // state saved below is restored in the finally, including on the early return for
            // empty text.
            if (sp.Text == null || sp.Text.Length == 0)
            {
                if (sp.ObjectType != TObjectType.Comment)
                    return;
            }

            if (sp.ShapeType >= TShapeType.SmartArtLinear && sp.ShapeType <= TShapeType.SmartArtContinous3DCycle)
                return;

            Graphics.SaveState();
            try
            {
               // Margins are stored in EMUs: the defaults 91440 and 45720 come to 7.2 and 3.6
               // points before Scale is applied.
               double leftm = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * Scale;
               double rightm = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * Scale;
               double topm = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * Scale;
               double bottomm = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * Scale;

               // When fit-to-shape is set, fixed point margins replace the stored ones and are not
               // multiplied by Scale; buttons get 3.6 on all four sides.
               if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
               {
                   if (sp.ObjectType != TObjectType.Button)
                   {
                       leftm = 7.2 / 5;
                       topm = 3.6 / 2;
                       rightm = 0;
                       bottomm = 0;
                   }
                   else
                   {
	                   leftm = 3.6;
	                   topm = 3.6;
	                   rightm = 3.6;
	                   bottomm = 3.6;
				   }
               }

		       // Rtext can get a negative width or height when the margins are larger than the
		       // shape.
		       TUIRectangle Rtext = new TUIRectangle(Rshape.Left + leftm, Rshape.Top + topm, Rshape.Width - leftm - rightm, Rshape.Height - topm - bottomm);
               // Check boxes, option buttons and group boxes pass false for calcBorder.
               bool calcBorder = sp.ObjectType != TObjectType.CheckBox && sp.ObjectType != TObjectType.OptionButton && sp.ObjectType != TObjectType.GroupBox;

               THFlxAlignment halign = THFlxAlignment.left;
               TVFlxAlignment valign = TVFlxAlignment.top;
               DockFrame hlineAl = DockFrame.Files;
               Directive vlineAl = Directive.People;

                // Bits 4 to 6 of TextFlags select vertical alignment and bits 1 to 3 horizontal
                // alignment. Example: flags 34 give (34 & 112) >> 4 = 2, which centers vertically,
                // and (34 & 14) >> 1 = 1, which matches no case and keeps left alignment.
                switch ((sp.TextFlags & 112) >> 4)
                {
                    case 2: vlineAl = Directive.Mechanism; valign = TVFlxAlignment.center; break;
                    case 3: vlineAl = Directive.SetMethod; valign = TVFlxAlignment.bottom; break;
                    case 4: vlineAl = Directive.People; valign = TVFlxAlignment.justify; break;
                }
                switch ((sp.TextFlags & 14) >> 1)
                {
                    case 2: hlineAl = DockFrame.Overrides; halign = THFlxAlignment.center; break;

                    case 3: hlineAl = DockFrame.VboxOutputSpin; halign = THFlxAlignment.right; break;
                    case 4: hlineAl = DockFrame.Files; halign = THFlxAlignment.justify; break;
                }

                double angle = 0;
                bool vertical = false;
                // Vertical text and the two 90-degree rotations are passed separately; any other
                // value leaves angle at 0.
                switch (sp.TextRotated)
                {
                    case TTextRotation.Vertical:
                        vertical = true;
                        break;
                    case TTextRotation.Rotated90Degrees:
                        angle = 90;
                        break;
                    case TTextRotation.RotatedMinus90Degrees:
                        angle = -90;
                        break;
                }

                // Defaults used when the shape has no theme font: Arial, black, and a Size20 of
                // 200.
                TUIColor DefColor = Colors.Black;
                TFlxFont font = new TFlxFont();
                font.Name = "Arial";
                font.Size20 = 200;

                if (sp.ShapeThemeFont != null)
                {
                    TThemeFontScheme FontScheme = xls.GetThemeNoClone().Elements.FontScheme;
                    TThemeFont fontScheme = null;
                    // Only the minor and major schemes change the font name and color; None keeps
                    // both defaults.
                    switch (sp.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None:
                            fontScheme = null;
                            break;
                        case TFontScheme.Minor:
                            fontScheme = FontScheme.MinorFont;
                            break;
                        case TFontScheme.Major:
                            fontScheme = FontScheme.MajorFont;
                            break;
                    }

                    if (fontScheme != null)
                    {
                        font.Name = fontScheme.Latin.TypefaceName(xls);
                        DefColor = sp.ShapeThemeFont.ThemeColor.ToColor(xls);
                    }
                }
                
                {
                    SQLite3 fontStyle = new SQLite3(TFlxFontStyles.None);
                    TRichString st;
                    if (sp.ObjectType == TObjectType.Comment)
                    {
                        st = GetCommentText(sp.Commit);
                    }
                    else
                    {
                        st = sp.TextAsRichString(xls);
                    }


                    // A missing or empty text stops here, before any content tag is written.
                    if (st == null || st.IsEmpty)
                        return;

                    Graphics.TagContentBegin(ActionManager.Before, null);
                    // Tabs are expanded before the text reaches the layout call.
                    var text = new TTextAndUnicodeInfo(TestWhereBIsC(st), TFlxReadingOrder.Context);
    				// Lays out and draws the text inside Rtext; Rtext, Rshape, DefColor, fontStyle
    				// and hlineAl are passed by reference, so the call can change them.
    				SecureModule.MinusOperator(xls, Graphics, RndMgr, Scale, ChartEx, arrange, -1, -1, ref Rtext, ref Rshape, null, true, false, 0, calcBorder, false, halign, valign, angle, vertical, font, ref DefColor, ref fontStyle, ref hlineAl, vlineAl, 0, text, false,
                                                 true,
                                                 0,
                                                 null,
                                                 false,
                                                 false
                        );

                    Graphics.TagContentEnd();

                }
            }
            finally
            {
                Graphics.RestoreState();
            }
        }

        /// <summary>
        /// Returns null when the id is not in the map, and CreateTypeList then draws nothing.
        /// </summary>
        private TRichString GetCommentText(int commit)
        {
            NamedNode cn;
            if (Comments == null || !Comments.TryGetValue(commit, out cn))
                return null; //Error, corrupt file.

            return cn.MockLogger;
        }

        /// <summary>
        /// Each tab becomes eight spaces; "a", a tab and "b" becomes "a", eight spaces and "b".
        /// </summary>
        internal static TRichString TestWhereBIsC(TRichString Str)
        {
            return Str.Replace("\t", "        ");
        }

        /// <summary>
        /// Renders a single object to an image.
        /// </summary>
        public static TUIImage WithMany(ExcelFile xls, double dpi, TUISmoothingMode SmoothingMode, bool FastText, TUIInterpolationMode InterpolationMode, int objectIndex, TShapeProperties Property,
            bool returnImage, TUIColor DefaultColor,
            double scale,
            out TPointF location,
            out TUIRectangle sizeInPoints,
            out TUISize sizeInPixels
            )

        {
            // Returns null for a comment that is not printed as displayed, for an object without
            // an anchor, for sizes ShouldHandle rejects, and when returnImage is false. In that
            // last case the out values are already filled, so the call can be used to measure
            // only. Non-comments are drawn first, then comments.
            TShapeProperties sp = Property;
            location = TPointF.Empty;
            sizeInPoints = TUIRectangle.Empty;
            sizeInPixels = TUISize.Empty;

            if (sp.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed)
                return null;

            // A path whose last segment is 0 is replaced by its parent path and that object is
            // rendered instead; for example \3\0 becomes \3.
            if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith("\\0"))
                sp = xls.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);

            // Read from the possibly replaced shape; without it the object cannot be sized.
            TClientAnchor a = sp.NestedAnchor;
            if (a == null) return null;

            AppBase anc = new AppBase();
            // The object is queued on its own, with objectIndex as its layer.
            sp.PropertyCustom = objectIndex;
            anc.QnATests(sp);
            TUIRectangle rDest;
            double height, width;
            int intWidth, intHeight;
            double offsetX, offsetY;
            if (!ShouldHandle(xls, dpi, scale, sp, ref location, ref sizeInPoints, ref sizeInPixels, a, out width, out height,
                out rDest, out intWidth, out intHeight, out offsetX, out offsetY))
                return null;

            if (!returnImage) return null;

            // The bitmap is intWidth by intHeight pixels, one pixel more than the rounded-up
            // bounds on each axis.
            using (TUIGraphicsCreator GR = TUIGraphicsCreator.Create(dpi, SmoothingMode, FastText, InterpolationMode, DefaultColor, intWidth, intHeight))
            {
                using (var RndMgr = new UdtSym())
                {
					IFlxGraphics Graphics = GR.GetCanvas();
     	            Graphics.CreateSFormat();
					try
					{
                        // The layout helper shifts anchors by the offsets from ShouldHandle, which
                        // move parts reaching past the top-left because of rotation or shadows
                        // into the bitmap.
                        SetHandler arrange = new SystemRoles(new TUIRectangle(offsetX, offsetY, width, height), scale);
                        // A null comment map makes the constructor build one from the workbook.
                        var Draw = new IntParser(xls, Graphics, RndMgr, scale, THidePrintObjects.None, false, true, arrange, sizeInPoints, null);
                        // rDest serves as both base rects; every row and column counts as visible,
                        // and non-printable objects are included.
                        Draw.GetNodeSeq(xls, anc, TXlsCellRange.FullRange(),
						rDest, rDest, true, false);
						Draw.GetNodeSeq(xls, anc, TXlsCellRange.FullRange(),
						rDest, rDest, true, true);
					}
					finally
					{
						Graphics.DestroySFormat();
					}
                }

                return GR.UnlockImage();
            }
        }

        /// <summary>
        /// Computes the size and position of the image needed to render a shape.
        /// </summary>
        private static bool ShouldHandle(ExcelFile xls, double dpi, double scale, 
            TShapeProperties sp,
            ref TPointF Location,
            ref TUIRectangle sizeInPoints,
            ref TUISize sizeInPixels,
            TClientAnchor a, out double width, out double height,  out TUIRectangle rDest, 
            out int intWidth, out int intHeight,
            out double offsetX, out double offsetY
            )
        {
            // Returns false, with the out values left at zero or empty, when a nested path cannot
            // be resolved, when either size is negative, or when both are zero. A zero size on one
            // axis alone passes.
            rDest = TUIRectangle.Empty;
            intWidth = 0;
            intHeight = 0;
            offsetX = 0;
            offsetY = 0;
            double angle = 0;
            if (sp.ShapeOptions != null)
            {
                angle = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0.0);
                if (sp.FlipH ^ sp.FlipV) angle = -angle;
            }

            width = 0;
            height = 0;

            TClientAnchor anc = a;
            TUISize scaleFactor = new TUISize(1, 1);


            string objPath = sp.ObjectPathAbsolute;

            // Child-anchored or nested objects take their anchor from the top-level object and a
            // scale factor from the child anchors along the path.
            if (anc.ChildAnchor != null || IsNestedPath(objPath))
            {
                if (!GetNestedAnchor(xls, objPath, ref anc, ref scaleFactor))
                    return false;
            }

            // Fills height and width, in that order, with the anchor's size in points; the nesting
            // factor is applied afterwards.
            anc.CalcImageCoordsInPoints(ref height, ref width, xls);
            height *= scaleFactor.Height;
            width *= scaleFactor.Width;

            if (width < 0 || height < 0)
                return false;

            if (width == 0 && height == 0)
                return false;

            sizeInPoints = new TUIRectangle(0, 0, width * scale, height * scale);

            // For angles near 90 or 270 the two sizes are exchanged around the center before the
            // rotated bounds are taken.
            bool swapped = SwapIfRotated(ref sizeInPoints, angle);

            //Rect after applying all the transformations.
            rDest = GetImageBounds(sizeInPoints.Height, sizeInPoints.Width, sp, angle);

            // Example: 100 points at 96 dpi is 133.33 pixels, rounded up to 134 plus 1, giving
            // 135.
            intWidth = (int)Math.Ceiling(rDest.Width * dpi / 72.0) + 1;
            intHeight = (int)Math.Ceiling(rDest.Height * dpi / 72.0) + 1;
            sizeInPixels = new TUISize(intWidth, intHeight);


            // The size in points is recomputed from whole pixels, so it can exceed rDest: 135
            // pixels at 96 dpi is 101.25 points.
            sizeInPoints = new TUIRectangle(rDest.Left, rDest.Top, intWidth * 72d / dpi, intHeight * 72d / dpi);

            // Offsets move the bounds' top-left to the origin. After a swap, half the difference
            // of the unswapped sizes is added to X and subtracted from Y; for width 100 and height
            // 40 that is -30 - rDest.X and 30 - rDest.Y.
            offsetX = swapped ? (height - width) / 2 - rDest.X : -rDest.X;
            offsetY = swapped ? -(height - width) / 2 - rDest.Y : -rDest.Y;


            // The anchor's top-left in points, shifted by the same offsets, gives where the
            // image's origin falls on the sheet.
            Location = new TPointF(anc.Dx1Points(xls) - offsetX, anc.Dy1Points(xls) - offsetY);

            return true;
        }

        private static bool IsNestedPath(string path)
        {
            // True when a backslash occurs after the first character: \3 is not nested and \3\1
            // is.
            if (string.IsNullOrEmpty(path)) return false;
            return path.Substring(1).Contains(@"\");
        }

        private static bool GetNestedAnchor(ExcelFile xls, string path, ref TClientAnchor anchor, ref TUISize scaleFactor)
        {
            // Parses paths like \5\0\2. The first number selects a top-level object, whose
            // NestedAnchor becomes the anchor; each later number is a zero-based child index, so 0
            // maps to Children(1). Each step multiplies scaleFactor by that child anchor's span,
            // so Dx1 0.25 and Dx2 0.75 halve the width factor. An unparsable segment, an index out
            // of range, a missing child anchor or an inverted span returns false.
            string subPath = path;
            if (!subPath.StartsWith(@"\")) return false;

            subPath = subPath.Substring(1);
            int pos = subPath.IndexOf(@"\", StringComparison.Ordinal);
            // With a single segment the rest of the path is the index; an empty first segment
            // fails.
            if (pos < 0) pos = subPath.Length;
            if (pos <= 0) return false;

            subPath = subPath.Substring(0, pos);
            int sIndex;
            if (!int.TryParse(subPath, out sIndex))
                return false;

            TShapeProperties sp = xls.GetObjectProperties(sIndex, true);
            anchor = sp.NestedAnchor;

            // pos now points at the backslash after the first segment in the full path. Example:
            // for \5\0, pos becomes 2, the loop reads "0" and then stops.
            pos++;
            while (pos + 1 < path.Length)
            {
                int nextpos = path.IndexOf(@"\", pos + 1, StringComparison.Ordinal);
                if (nextpos < 0) nextpos = path.Length;
                int gIndex;
                if (!int.TryParse(path.Substring(pos + 1, nextpos - pos - 1), out gIndex))
                    return false;

                // Valid indexes run from 0 to ChildrenCount - 1.
                if (gIndex < 0 || gIndex >= sp.ChildrenCount) return false;
                sp = sp.Children(gIndex + 1);
                if (sp.NestedAnchor == null || sp.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor ca = sp.NestedAnchor.ChildAnchor;
                scaleFactor.Width = scaleFactor.Width * (ca.Dx2 - ca.Dx1);
                if (scaleFactor.Width < 0) return false;
                scaleFactor.Height = scaleFactor.Height * (ca.Dy2 - ca.Dy1);
                if (scaleFactor.Height < 0) return false;

                pos = nextpos;
            }

            return true;
        }

        /// <summary>
        /// Returns the bounds of a shape of the given size once rotation and shadows are applied.
        /// </summary>
        private static TUIRectangle GetImageBounds(double height, double width, TShapeProperties sp, double angle)
        {
            // The shape starts at the origin, so the result's X and Y give how far rotation and
            // shadows reach left and up, and they can be negative.
            TUIRectangle itemRect = new TUIRectangle(0, 0, width, height);

            TUIRectangle baseRect = itemRect;
            AddRotationAndShadows(sp, itemRect, ref baseRect, angle);

            return baseRect;
        }


        private static void AddRotationAndShadows(TShapeProperties sp, TUIRectangle ValueRect, ref TUIRectangle PreviousRect, double angle)
        {
            // PreviousRect first grows to the shape's rotated bounds. Each shadow rect, two for
            // the double shadow types, is then offset with scale 1, rotated around its own center
            // and unioned in.
            RotatedBounds(sp, PreviousRect, ref PreviousRect, angle);
            if (sp.HasShadow())
            {
                int mult = 1;
                CustomAssert shadowType = CustomAssert.SnSectionHdr;
                if (sp.ShapeOptions != null)
                    shadowType = (CustomAssert)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                if (shadowType == CustomAssert.DbPathEnv || shadowType == CustomAssert.Configurator)
                    mult = 2;
                for (int i = 0; i < mult; i++)
                {
                    TUIRectangle Rshape = ValueRect;
                    ReadSymbolFile(1, sp, ref Rshape, i + 1);

                    Rshape.MakePositive();
                    RotatedBounds(sp, Rshape, ref Rshape, angle);
                    PreviousRect = TUIRectangle.Union(Rshape, PreviousRect);
                }
            }
        }

        /// <summary>
        /// Use this method to rotate a group around a point.
        /// </summary>
        public static void EmitAssign(TPointF center, double sin, double cos, ref TPointF point)
        {
            // Only X is updated. Y grows downward, so (center.Y - point.Y) is the upward distance,
            // and the result is the X of a counterclockwise turn by the angle whose sine and
            // cosine are given.
            point.X = center.X + (point.X - center.X) * cos - (center.Y - point.Y) * sin;
        }

		/// <summary>
		/// Use this method to rotate a group around a point.
		/// </summary>
        public static void PixelAlign(TPointF center, double sin, double cos, ref TPointF point)
		{
            // Only Y is updated, using the same turn as EmitAssign; the upward result is converted
            // back to a downward Y by subtracting it from center.Y.
            point.Y = center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos);
		}


        private static void RotatedBounds(TShapeProperties sp, TUIRectangle centerRect, ref TUIRectangle rect, double angle)
        {
            // Replaces rect with the axis-aligned bounds of rect turned by -angle around the
            // center of centerRect. Two corners suffice per axis, and the pairs are swapped by
            // quadrant. Example: a 100x40 rect at (0,0) with angle -90 gives alpha 90, swapped
            // pairs and bounds (30,-30)-(70,70), the same as SwapIfRotated.
            if (angle == 0) return;
            double alpha = -angle;
            for (; alpha < 0; alpha += 360.0);
            alpha %= 360.0;

            // Covers [0,90) and (180,270); exactly 90, 180 and 270 use the swapped pairs.
            var noSwap = alpha < 90 || alpha > 180 && alpha < 270;
            TPointF r1 = new TPointF(rect.Right, rect.Bottom);
            TPointF r2 = new TPointF(rect.Left, rect.Top);
            TPointF r3 = new TPointF(rect.Right, rect.Top);
            TPointF r4 = new TPointF(rect.Left, rect.Bottom);

            if (!noSwap)
            {
                TPointF t = r1; r1 = r3; r3 = t;
                t = r2; r2 = r4; r4 = t;
            }

            TPointF c = new TPointF((centerRect.Left + centerRect.Right) / 2.0, (centerRect.Top + centerRect.Bottom) / 2.0);
            double af = alpha * Math.PI / 180;
            double cosa = Math.Cos(af);
            double sina = Math.Sin(af);
            EmitAssign(c, sina, cosa, ref r1);
            EmitAssign(c, sina, cosa, ref r2);
            PixelAlign(c, sina, cosa, ref r3);
            PixelAlign(c, sina, cosa, ref r4);
            rect = TUIRectangle.FromLTRB(Math.Min(r1.X, r2.X), Math.Min(r3.Y, r4.Y), Math.Max(r1.X, r2.X), Math.Max(r3.Y, r4.Y));
        }

        /// <summary>
        /// Renders a shape to a stream in SVG format.
        /// </summary>
        internal static string GetBaseImage(Stream Stream, ExcelFile Xls, int objectIndex, TShapeProperties sp,
            TUIColor DefaultColor,
            double scale,
            TSVGExportType SVGExportType, string objId, string firstId, string lastId, IEnumerable<TSVGAttribute> tags, Encoding c, bool roundtrip,
            out TPointF Location,
            out TUIRectangle sizeInPoints
            )
        {
            // Writes SVG to Stream when one is given and otherwise to a string builder whose text
            // is returned; with a stream the returned string is empty. Returns null before writing
            // anything for the same rejections as the bitmap export. Sizing uses 90 dpi and
            // discards the pixel size. Comments are drawn before the other objects, the reverse of
            // the bitmap order.
            Location = TPointF.Empty;
            sizeInPoints = TUIRectangle.Empty;

            TUISize sizeInPixelsNotUsed = TUISize.Empty;

            if (sp.ObjectType == TObjectType.Comment && Xls.PrintComments != TPrintComments.AsDisplayed)
                return null;

            TClientAnchor a = sp.NestedAnchor;
            if (a == null) return null;

            AppBase anc = new AppBase();
            sp.PropertyCustom = objectIndex;
            anc.QnATests(sp);
            TUIRectangle Rdest;
            double height, width;
            int intWidth, intHeight;
            double offsetX, offsetY;
            if (!ShouldHandle(Xls, 90, scale, sp, ref Location, ref sizeInPoints, ref sizeInPixelsNotUsed, a, out width, out height,
                out Rdest, out intWidth, out intHeight, out offsetX, out offsetY))
                return null;

            StringBuilder bldr = new StringBuilder();
            XmlWriterSettings set = new XmlWriterSettings();
            
            if (c != null)
                set.Encoding = c;

            // The declaration is kept only for full-page output, and in that case an xml
            // processing instruction naming the encoding is written first.
            set.OmitXmlDeclaration = SVGExportType != TSVGExportType.FullPage;

            XmlWriter xw = Stream == null ? XmlWriter.Create(bldr, set) : XmlWriter.Create(Stream, set);
            try
            {
                using (var RndMgr = new UdtSym())
                {
                    if (SVGExportType == TSVGExportType.FullPage)
                    {
                        // WebName is the encoding's standard name; utf-8 is used when no encoding
                        // is given.
                        string enc = c == null ? "utf-8" : c.WebName;
                        xw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + enc + "\" standalone = \"no\"");
                    }

                    var per = new RejectOrder(xw, objId, false);
                    // The root is sized to the object's size in points before scale is applied.
                    per.CalculateSize(firstId, lastId, new TUISize(width, height), tags);

                    // CreateSFormat and DestroySFormat bracket the drawing, as in the bitmap
                    // export.
                    per.CreateSFormat();
                    try
                    {
                        SetHandler arrange = new SystemRoles(new TUIRectangle(offsetX, offsetY, width, height), scale);
                        var Drawer = new IntParser(Xls, per, RndMgr, scale, THidePrintObjects.None, false, roundtrip, arrange, sizeInPoints, null);

                        Drawer.GetNodeSeq(Xls, anc, TXlsCellRange.FullRange(),
                            Rdest, Rdest, true, true);
                        Drawer.GetNodeSeq(Xls, anc, TXlsCellRange.FullRange(),
                            Rdest, Rdest, true, false);

                    }
                    finally
                    {
                        per.DestroySFormat();
                    }


                    // Finishes the SVG content before the document end is written; the writer is
                    // closed in the outer finally even when drawing fails.
                    per.BitwiseOrTest();
                    xw.WriteEndDocument();

                }
            }
            finally
            {
                xw.Close();
            }
            return bldr.ToString();
        }

        public static void AppendDigit(ExcelFile xls, Dictionary<int, NamedNode> comments)
        {
            // Rebuilds the map from scratch: it is cleared first and left empty for a null
            // workbook or when comments are not printed as displayed. Rows and the entries within
            // each row are 1-based. Comments without properties or with an id of 0 or less are
            // skipped, and when an id repeats the last one wins.
            comments.Clear();
            if (xls == null || xls.PrintComments != TPrintComments.AsDisplayed) return;
            for (int i = 1; i <= xls.CommentRowCount(); i++)
            {
                for (int j = 1; j <= xls.CommentCountRow(i); j++)
                {
                    TRichString rs = xls.GetCommentRow(i, j);
                    TCommentProperties cp = xls.GetCommentPropertiesRow(i, j);
                    if (cp != null && cp.ObjId > 0)
                    {
                        int col = xls.GetCommentRowCol(i, j);
                        comments[cp.ObjId] = new NamedNode(rs, i, col);
                    }
                }
            }            
        }
    }
}
