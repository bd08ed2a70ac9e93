/*
 * Draws the embedded objects of a sheet or chart onto a canvas, and also renders one shape on its
 * own to a bitmap or to SVG. ProcessGuards walks a list of shapes and, for each printable one,
 * runs DrawShape in several passes: an Exclude-clipping pass, one or two shadow passes, then a
 * final pass that also emits hyperlinks and text. DrawShape gets the shape's rectangle from
 * CalcShapeRect or CalcAnchorRect and applies rotation and flip to the canvas. It then dispatches
 * on shape type to a drawing helper, recurses into group children and draws the text through
 * ForSourceType. A chart hosted in a control goes back through Test1x1x2 into ProcessGuards.
 * ParseBuffer and CastAs size the output with CalcImageBounds, then build a fresh instance over
 * their own painter or serializer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using FlexCel.Core;
using System.Xml;
using System.IO;


namespace FlexCel.Render
{
    /// <summary>
    /// Holds the rendering context for one drawing run; all state is readonly and set by the
    /// constructor, while per-pass state travels in the TimeAuto and ref clipSet arguments of
    /// DrawShape.
    /// </summary>
    internal class RequiresEx
    {
        /// <summary>
        /// Source of theme fonts and colors for text, and the workbook handed to the text, chart
        /// and auto-shape helpers.
        /// </summary>
        [Borrower]
        readonly ExcelFile Workbook;
        /// <summary>
        /// Receives every drawing call; ParseBuffer passes a painter from TextType here and CastAs
        /// passes a GroupByInfo, so both must be usable as a MvxConsoleView.
        /// </summary>
        readonly MvxConsoleView Canvas;
        /// <summary>
        /// Shared with the helpers for controls, charts and text; ParseBuffer and CastAs each
        /// create one in a using block and dispose it after the run.
        /// </summary>
        [Borrower]
        readonly SetOperation RenderCache;
        /// <summary>
        /// Scale applied to shadow offsets, text margins and the Label enlargement; ParseBuffer and
        /// CastAs pass their zoom scale here.
        /// </summary>
        readonly double ZoomResolution;
        /// <summary>
        /// Flags checked in ProcessGuards and ForSourceType: Images stops all drawing, and
        /// Hyperlynks stops hyperlink output on the final pass.
        /// </summary>
        readonly THidePrintObjects HiddenObjects;
        readonly bool PrintingToPdf;
        /// <summary>
        /// Used by CalcAnchorRect through ReadRoles to turn a cell anchor into canvas coordinates,
        /// and passed to the list, combo, spinner and scroll bar helpers; ParseBuffer and CastAs
        /// pass an IntLiteral built from the clip rectangle.
        /// </summary>
        readonly WindowsLive Drawer;
        /// <summary>
        /// Passed unchanged to every MessageOpcode built in DrawAutoShape; ParseBuffer and CastAs
        /// pass the pixel-rounded image rectangle.
        /// </summary>
        readonly TUIRectangle DrawingRect;

        /// <summary>
        /// Only stores its arguments; nothing is checked here, so null collaborators fail later at
        /// their first use.
        /// </summary>
        internal RequiresEx(ExcelFile aWorkbook, MvxConsoleView anExcelGraphics, SetOperation aRenderCache, Double aZoomResolution, THidePrintObjects hiddenTypeOfObjects, Boolean aPrintingToPdf, WindowsLive aWordSaveOptionsDrawer, TUIRectangle aDrawingRectangle)
        {
            Workbook = aWorkbook;
            Canvas = anExcelGraphics;
            RenderCache = aRenderCache;
            ZoomResolution = aZoomResolution;
            HiddenObjects = hiddenTypeOfObjects;
            PrintingToPdf = aPrintingToPdf;
            Drawer = aWordSaveOptionsDrawer;
            DrawingRect = aDrawingRectangle;
        }

        /// <summary>
        /// Turns a rectangle a quarter turn about its own center when the angle lies in [45,135) or
        /// [225,315) degrees, and returns whether it did. For X=0, Y=0, W=100, H=40 at 90 degrees
        /// the center stays (50,20) and the result is X=30, Y=-30, W=40, H=100.
        /// </summary>
        static bool SwapSidesIfRotated(ref TUIRectangle ret, double angle)
        {
            while (angle < 0.0) angle += 360;
            // The loop lifts negative angles into range and the modulo folds values of 360 or
            // more, so -90 becomes 270 and 450 becomes 90; both of these are swapped.
            angle = angle % 360;
            if ((angle >= 45 && angle < 135) || (angle >= 225 && angle < 315))
            {
                double centerX = ret.X + ret.Width / 2;
                double centerY = ret.Y + ret.Height / 2;
                double w = ret.Width / 2;
                double h = ret.Height / 2;
                ret.X = centerX - h;
                ret.Y = centerY - w;
                double aux = ret.Width;
                ret.Width = ret.Height;
                ret.Height = aux;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false, with newr left Empty, only when a cell-anchored shape lies wholly outside
        /// retRange; chart-anchored shapes are always placed, even outside the area. After
        /// placement the anchor's own child rectangle is applied and the sides are swapped for a
        /// quarter-turn rotation.
        /// </summary>
        private bool CalcAnchorRect(TClientAnchor anchor, TChildAnchor childAnchor, TXlsCellRange retRange, TUIRectangle cellAreas, double aRotation, out TUIRectangle newr)
        {
            newr = TUIRectangle.Empty;
            TClientAnchor sa = anchor;

            // Chart coordinates are fractions of cellAreas: a child anchor gives them directly,
            // otherwise the anchor's row and column values are divided by 4000.
            if (sa.ChartCoords)
            {
                if (childAnchor != null)
                {
                    newr = TUIRectangle.FromLTRB(cellAreas.Left + cellAreas.Width * childAnchor.Dx1, cellAreas.Top + cellAreas.Height * childAnchor.Dy1, cellAreas.Left + cellAreas.Width * childAnchor.Dx2, cellAreas.Top + cellAreas.Height * childAnchor.Dy2);
                    //Do not set IsVisible to false if the anchor rectangle is outside the image. The Anchor is still used to calculate the child anchor.
                }
                else
                {
                    // With cellAreas.Left=10, Width=400 and Col1=1000, the left edge is 10 +
                    // 400*1000/4000 = 110.
                    newr = TUIRectangle.FromLTRB(cellAreas.Left + cellAreas.Width * sa.Col1 / 4000.0, cellAreas.Top + cellAreas.Height * sa.Row1 / 4000.0, cellAreas.Left + cellAreas.Width * sa.Col2 / 4000.0, cellAreas.Top + cellAreas.Height * sa.Row2 / 4000.0);
                }
            }
            else
            {
                // Rejects shapes that start after the printed range ends or end before it starts;
                // a shape that overlaps the range only partly is kept.
                if (sa.Col1 > retRange.Right || sa.Row1 > retRange.Bottom) return false;
                if (sa.Col2 < retRange.Left || sa.Row2 < retRange.Top) return false;

                newr = Drawer.ReadRoles(retRange, cellAreas, sa);
            }

            // Applied in both branches, so the child rectangle is derived from the anchor-based
            // rectangle before the rotation swap.
            newr = anchor.CalcChildRect(newr);

            SwapSidesIfRotated(ref newr, aRotation);

            return true;
        }

        /// <summary>
        /// Each entry is drawn in up to four DrawShape calls that share one TimeAuto: a pass with
        /// TClippingStyle.Exclude, an optional second shadow pass, a first shadow pass, and a final
        /// pass with a new TimeAuto that draws hyperlinks and text. Comments, hidden shapes and
        /// shapes marked not to print are skipped unless aPrintingToPdf is true, which lifts only
        /// the print check.
        /// </summary>
        public void ProcessGuards(IEmbeddedObjects aWorkbook, MessageHeader list, TXlsCellRange retRange, TUIRectangle cellAreas, TUIRectangle sheetCellAreas, bool aPrintingToPdf)
        {
            // Hiding images suppresses every object in the list, not only pictures.
            if ((HiddenObjects & THidePrintObjects.Images) != 0) return;

            for (int i = 0; i < list.LessThan; i++)
            {
                TShapeProperties spParent = list[i];

                // MarkerColor carries the index set by the caller (Test1x1x2 uses the chart object
                // number, ParseBuffer and CastAs their metaindex); it is passed down as metaIndex
                // to the picture, chart and control helpers.
                int metaindex = spParent.MarkerColor;

                // Shapes without a ValueUser use the sheet-wide area; others use cellAreas, and
                // CalcAnchorRect also uses ValueUser as the child anchor.
                TUIRectangle aCellAreas = spParent.ValueUser == null ? sheetCellAreas : cellAreas;

                if ((spParent.Print || aPrintingToPdf) && spParent.Visible && spParent.ObjectType != TObjectType.Comment)
                {
                    // Opened here and closed by Canvas.SetUpdated after the final pass; charts get
                    // ConstSpec.AgentVar and all other types ConstSpec.FirstLineStart.
                    Canvas.ConvertMode(GetObjectKind(spParent.ObjectType), spParent.GetAlternateText());

                    bool clipSet = false;
                    bool shadowClipSet = false;
                    try
                    {
                        // Only this Exclude pass can set clipSet, because DrawShape sets it only
                        // when addclip is not None, so the finally block below covers exactly that
                        // pass.
                        TimeAuto shadowInfo = new TimeAuto(JsonContract.NumLoBounds, 1);
                        DrawShape(aWorkbook, metaindex, spParent, retRange, aCellAreas, shadowInfo, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref clipSet, aPrintingToPdf, false);
                        // From here the TimeAuto marks shadow passes; DrawShape may overwrite
                        // Shared for watermarks, and the change carries into the later shadow pass
                        // because the same object is reused.
                        shadowInfo.Shared = JsonContract.MatchRegex;
                        SeatDifference shadow = SeatDifference.ColorDodge;
                        if (spParent.ShapeOptions != null)
                            shadow = (SeatDifference)spParent.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

                        // These two shadow types get a second pass with SessionField 2, which
                        // IListInsert uses to take the second offset; it runs before the first
                        // shadow so that the first is painted over it.
                        if (shadow == SeatDifference.XmlFileName || shadow == SeatDifference.NoneTask)
                        {
                            shadowInfo.SessionField = 2;
                            DrawShape(aWorkbook, metaindex, spParent, retRange, aCellAreas, shadowInfo, TClippingStyle.None, TUIRectangle.Empty, false, ref shadowClipSet, aPrintingToPdf, false);
                        }

                        shadowInfo.SessionField = 1;
                        DrawShape(aWorkbook, metaindex, spParent, retRange, aCellAreas, shadowInfo, TClippingStyle.None, TUIRectangle.Empty, false, ref shadowClipSet, aPrintingToPdf, false);
                    }
                    finally
                    {
                        // Canvas.DockTarget is called only when DrawShape issued
                        // Canvas.EndOperation on the Exclude pass, keeping the two calls matched
                        // even if drawing throws.
                        if (clipSet) Canvas.DockTarget();
                    }

                    // Hyperlinks are written only on the final pass, and only when the Hyperlynks
                    // flag is not set.
                    bool printHyperlinksInText = (HiddenObjects & THidePrintObjects.Hyperlynks) == 0;
                    // The final pass uses a new TimeAuto with Shared set to RequestResults, which
                    // is the only value that makes DrawShape compute the rectangle for every
                    // shape, draw hyperlinks and draw text.
                    DrawShape(aWorkbook, metaindex, spParent, retRange, aCellAreas, new TimeAuto(JsonContract.RequestResults, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref shadowClipSet, aPrintingToPdf, printHyperlinksInText);
                    Canvas.SetUpdated();
                }
            }
        }

        /// <summary>
        /// Only charts are told apart; every other object type gets the same kind.
        /// </summary>
        private ConstSpec GetObjectKind(TObjectType objectType)
        {
            switch (objectType)
            {
                case TObjectType.Chart:
                    return ConstSpec.AgentVar;

                default:
                    return ConstSpec.FirstLineStart;
            }
        }

        /// <summary>
        /// Rotation comes from the shape options and changes sign when exactly one flip is set:
        /// rotation 30 with FlipH only gives -30, with both flips it stays 30. A shape is visible
        /// only if it has an anchor. Under a parent rectangle it is always visible; otherwise
        /// CalcAnchorRect decides. rotating and isflipping are set only for visible shapes.
        /// </summary>
        private void CalcShapeRect(TXlsCellRange myRangeToPrint, TUIRectangle metaCellAreas, TShapeProperties sp, TUIRectangle parentRect, bool parentRectIsSet, out TUIRectangle newChildRect, out double newParentRotAngle, out bool isVisible, out bool rotating, out bool isflipping)
        {
            rotating = false;
            isflipping = false;
            newChildRect = new TUIRectangle();

            newParentRotAngle = 0;
            if (sp.ShapeOptions != null)
            {
                newParentRotAngle = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (sp.FlipH ^ sp.FlipV) newParentRotAngle = -newParentRotAngle;
            }

            isVisible = false;
            if (sp.Anchor != null)
            {
                // Inside a group the rectangle comes from the parent's rectangle through the
                // anchor's child calculation; visibility against the printed range is not checked
                // here.
                if (parentRectIsSet)
                {
                    isVisible = true;
                    newChildRect = parentRect;//childs will use parents rotation angle.
                    newChildRect = sp.Anchor.CalcChildRect(newChildRect);
                    SwapSidesIfRotated(ref newChildRect, newParentRotAngle);
                }
                else
                    isVisible = CalcAnchorRect(sp.Anchor, sp.ValueUser, myRangeToPrint, metaCellAreas, newParentRotAngle, out newChildRect);
            }

            if (isVisible)
            {
                if (newParentRotAngle != 0) rotating = true;
                if (sp.FlipH || sp.FlipV) isflipping = true;
            }
        }

        /// <summary>
        /// Opens a transform with Canvas.GetTargetName that callers end with Canvas.IsSatisfied,
        /// then rotates and mirrors about the rectangle center. For a rectangle 0..100 by 0..50 the
        /// center is (50,25). Rotation is issued before the flip, and nothing is mirrored when
        /// neither flag is set.
        /// </summary>
        private void ApplyRotationAndFlip(TUIRectangle rect, Double rotAngle, bool flipH, bool flipV)
        {
            Canvas.GetTargetName();
            Double w2 = (rect.Left + rect.Right) / 2;
            Double h2 = (rect.Top + rect.Bottom) / 2;

            // The angle is negated before being handed to the canvas; a zero angle issues no
            // rotation call.
            if (rotAngle != 0)
                Canvas.StringCompare(w2, h2, -rotAngle);


            // Mirroring is a scale of -1 on the flipped axes about the center: both flips give
            // (-1,-1), FlipH alone (-1,1) and FlipV alone (1,-1).
            if (flipH)
            {
                if (flipV)
                {
                    Canvas.GetOperation(w2, h2, -1, -1);
                }
                else
                {
                    Canvas.GetOperation(w2, h2, -1, 1);
                }
            }
            else
            {
                if (flipV)
                {
                    Canvas.GetOperation(w2, h2, 1, -1);
                }
            }

        }

        /// <summary>
        /// Maps all four corners through the canvas transform and returns their bounding box, so a
        /// rectangle under a 45-degree rotation comes back larger than it went in; DrawShape uses
        /// this to place hyperlink areas in final coordinates.
        /// </summary>
        private static TUIRectangle TransformRect(TUIRectangle buf, MvxConsoleView g)
        {
            TPointF p1 = g.IgnoreGate(new TPointF(buf.Left, buf.Top));
            TPointF p2 = g.IgnoreGate(new TPointF(buf.Right, buf.Top));
            TPointF p3 = g.IgnoreGate(new TPointF(buf.Left, buf.Bottom));
            TPointF p4 = g.IgnoreGate(new TPointF(buf.Right, buf.Bottom));

            Double xLeft = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            Double xRight = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            Double yTop = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            Double yBottom = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            return TUIRectangle.FromLTRB(xLeft, yTop, xRight, yBottom);
        }

        /// <summary>
        /// Moves, and for TempDirectory also scales, a rectangle to where the shadow is drawn.
        /// ShapeOptions must be non-null; both callers reach this only after checking it. With zoom
        /// 1 and the default offsets of 25400, the rectangle shifts by 25400/12700 = 2 on each
        /// axis.
        /// </summary>
        internal static void IListInsert(double zoom, TShapeProperties shape, ref TUIRectangle ret, int passIndex)
        {
            SeatDifference shadow = (SeatDifference)shape.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
            int shadowOffX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int shadowOffY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            // passIndex is the TimeAuto SessionField from ProcessGuards or the pass number from
            // AddShadowBounds, so 2 is the behind pass drawn first.
            if (passIndex == 2)//Behind pass, shadow goes in the opposite direction!.
            {
                if (shadow == SeatDifference.XmlFileName || shadow == SeatDifference.NoneTask)
                {
                    // When no second offset is stored, the second shadow mirrors the first, so
                    // offsets of 25400 become -25400.
                    shadowOffX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffX);
                    shadowOffY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffY);
                }
            }


            // For this type the shadow is scaled and, unless its origin option equals -0.5,
            // shifted by the space the scaling frees: width 100 with scale 0.5 and origin 0 adds
            // 50 to the X offset and leaves width 50.
            if (shadow == SeatDifference.TempDirectory)
            {
                double scalex = shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double scaley = shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

                double sOffXPoints = (double)shadowOffX / 12700 * zoom;
                double sOffYPoints = (double)shadowOffY / 12700 * zoom;

                if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -.5) sOffXPoints += ret.Width * (1 - scalex);
                if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -.5) sOffYPoints += ret.Height * (1 - scaley);

                ret.X += sOffXPoints;
                ret.Y += sOffYPoints;
                ret.Width *= scalex;
                ret.Height *= scaley;
            }
            else
            {
                // Other shadow types only translate; the size is unchanged.
                ret.X += (double)shadowOffX / 12700 * zoom;
                ret.Y += (double)shadowOffY / 12700 * zoom;
            }

        }

        //parentRect never includes the parentRotAngle (image angle) , but contains the flipping and if autoshape has it.
        private void DrawShape(IEmbeddedObjects aWorkbook, int metaIndex, TShapeProperties sp, TXlsCellRange retRange, TUIRectangle myCellAreas, TimeAuto topMostSp, TClippingStyle addclip, TUIRectangle parentRect, bool parentRectIsSet, ref bool clipSet, bool aPrintingToPdf, bool printHyperlinksInText)
        {
            // Draws one shape and its group children for the pass named by topMostSp, under the
            // clipping style addclip. The final pass (Shared is RequestResults) always computes
            // the rectangle, draws the shape and emits hyperlinks and text. Other passes compute
            // it only when option fshadowObscured bit 1 is set, then offset it as a shadow when
            // addclip is None. On the Exclude pass only watermarks draw. Children always recurse
            // whether or not the parent was drawn. Text goes inside the shape's rotation when
            // RotateTextWithShape is set, and after it is undone otherwise.
            TUIRectangle newChildRect = new TUIRectangle(0, 0, 0, 0);

            TUIRectangle shapeTextRect;
            bool isvisible = false;
            double newParentRotAngle = 0;
            bool rotating = false;
            bool isflipping = false;
            bool mustDraw = true;

            // Outside the final pass a shape with no ShapeOptions never gets a rectangle, so
            // isvisible stays false and the shape itself is not drawn in that pass.
            if (topMostSp.Shared == JsonContract.RequestResults || (sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1)))
                CalcShapeRect(retRange, myCellAreas, sp, parentRect, parentRectIsSet, out newChildRect, out newParentRotAngle, out isvisible, out rotating, out isflipping);


            // This block runs only in clipping and shadow passes, where the rectangle still needs
            // its shadow offset or the drawing must be limited.
            if (isvisible && topMostSp.Shared != JsonContract.RequestResults)
            {
                if (addclip == TClippingStyle.None)
                    IListInsert(ZoomResolution, sp, ref newChildRect, topMostSp.SessionField);

                // A watermark switches the shared TimeAuto to NumLoBounds and keeps mustDraw true;
                // any other shape draws only when no clipping style is in force, so the Exclude
                // pass draws nothing for it.
                if (sp.ShapeOptions != null && IsWatermark(sp))
                {
                    topMostSp.Shared = JsonContract.NumLoBounds;
                }
                else
                    mustDraw = addclip == TClippingStyle.None;
            }


            // The rectangle is rotated only; flips are not applied to the canvas here. The
            // matching Canvas.IsSatisfied is in the outer finally below.
            if (rotating) ApplyRotationAndFlip(newChildRect, newParentRotAngle, false, false);

            // Helpers may replace this with a smaller text area; if none does, text fills the
            // shape rectangle.
            shapeTextRect = newChildRect;//text is rotated, anchors and clipping not.
            try
            {
                if (isvisible && mustDraw)
                {
                    // Canvas.EndOperation is issued at most once per clipSet flag, however many
                    // shapes and children draw in the pass; ProcessGuards calls Canvas.DockTarget
                    // once at the end.
                    if (!clipSet && addclip != TClippingStyle.None)
                    {
                        clipSet = true;
                        Canvas.EndOperation();
                    }


                    // Text-effect shapes are drawn here by PullOperation, and ForSourceType later
                    // returns early for this same type range, so their text is not drawn twice.
                    if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
                    {
                        new PullOperation(Canvas, Workbook, sp, topMostSp, newChildRect, myCellAreas, ZoomResolution, addclip, PrintingToPdf).DoSquare();
                    }


                    // Shapes with Postpend data are drawn by DropModel, except pictures and host
                    // controls, which always go through the type dispatch in DrawAutoShape.
                    if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.Postpend != null)
                        shapeTextRect = new DropModel(Canvas, Workbook, sp, topMostSp, newChildRect, myCellAreas, ZoomResolution, addclip, PrintingToPdf).VariadicArgs3c();
                    else
                        DrawAutoShape(aWorkbook, metaIndex, sp, topMostSp, addclip, aPrintingToPdf, ref newChildRect, ref shapeTextRect);

                    // Only the final pass writes hyperlinks, and only for shapes whose options
                    // hold one.
                    if (printHyperlinksInText && topMostSp.Shared == JsonContract.RequestResults && sp.ShapeOptions != null)
                    {
                        THyperLink hlink = (THyperLink)sp.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
                        if (hlink != null)
                        {
                            TUIRectangle newRect = TransformRect(newChildRect, Canvas);
                            // Links of type CurrentWorkbook and links with empty text are skipped;
                            // the area passed is the transformed bounding box, not the raw shape
                            // rectangle.
                            if (hlink.LinkType != THyperLinkType.CurrentWorkbook && hlink.Text != null && hlink.Text.Length > 0)
                                Canvas.ImplicitCast(newRect.X, newRect.Y, newRect.Width, newRect.Height, hlink.Text, hlink.Hint);
                        }
                    }

                }

                // Children are numbered from 1. When the first child is NotPrimitive it defines
                // the group's rectangle, rotation and flip for children 2 onwards; otherwise those
                // children use the parent rectangle passed in.
                if (sp.ChildrenCount > 0)
                {
                    TUIRectangle newNewParentRect;
                    bool childIsVisible = false;
                    double newNewRotAngle = 0;
                    bool newRotating = false;
                    bool newIsflipping = false;


                    try
                    {
                        // The group's frame is measured against the incoming parentRect, and its
                        // rotation and flip stay on the canvas while the siblings are drawn.
                        if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            CalcShapeRect(retRange, myCellAreas, sp.Children(1), parentRect, parentRectIsSet, out newNewParentRect, out newNewRotAngle, out childIsVisible, out newRotating, out newIsflipping);
                            if (newRotating || newIsflipping)
                                ApplyRotationAndFlip(newNewParentRect, newNewRotAngle, sp.Children(1).FlipH, sp.Children(1).FlipV);

                            parentRect = newNewParentRect;
                            parentRectIsSet = true;
                        }

                        // Starts at 2 because child 1 describes the group frame and is not drawn
                        // itself; children share topMostSp, addclip and clipSet with their parent.
                        for (int ai = 2; ai <= sp.ChildrenCount; ai++)
                        {
                            TShapeProperties splist1 = sp.Children(ai);

                            DrawShape(aWorkbook, metaIndex, splist1, retRange, myCellAreas, topMostSp, addclip, parentRect, parentRectIsSet, ref clipSet, aPrintingToPdf, printHyperlinksInText);
                        }
                    }
                    finally
                    {
                        // Undoes the group transform only when ApplyRotationAndFlip was called for
                        // it, matching its Canvas.GetTargetName call.
                        if (newRotating || newIsflipping) Canvas.IsSatisfied();
                    }
                }

                // Drawn before the shape's rotation is undone, so this text turns with the shape.
                if (isvisible && topMostSp.Shared == JsonContract.RequestResults && sp.RotateTextWithShape)
                    ForSourceType(sp, shapeTextRect);
            }
            finally
            {
                // Pairs with the ApplyRotationAndFlip call above and runs even when drawing
                // throws.
                if (rotating) Canvas.IsSatisfied();
            }

            // Drawn after the rotation is undone, so the text stays upright over the shape's
            // rectangle.
            if (isvisible && topMostSp.Shared == JsonContract.RequestResults && !sp.RotateTextWithShape)
                ForSourceType(sp, shapeTextRect);
        }

        /// <summary>
        /// Reads bit 0 of fshadowObscured, while the rectangle check in DrawShape and
        /// AddShadowBounds reads bit 1 of the same option. ShapeOptions must be non-null; DrawShape
        /// checks it first.
        /// </summary>
        private bool IsWatermark(TShapeProperties shape)
        {
            //shadow is obscured by fill (it means the shape is painted as a WaterMark)
            return shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        /// <summary>
        /// Wraps the shape in a MessageOpcode for the current canvas and tries the first type
        /// table, then the second, which has a default case, so every shape type reaches some
        /// drawing method; shapeRect is read but not changed.
        /// </summary>
        private void DrawAutoShape(IEmbeddedObjects aWorkbook, int metaIndex, TShapeProperties sp, TimeAuto topMostSp, TClippingStyle addClip, bool aPrintingToPdf, ref TUIRectangle shapeRect, ref TUIRectangle shapeTextRect)
        {

            MessageOpcode p = new MessageOpcode(Canvas, Workbook, sp, topMostSp, shapeRect, DrawingRect, ZoomResolution, addClip, PrintingToPdf);

            if (!DispatchByType(aWorkbook, p, metaIndex, aPrintingToPdf, ref shapeTextRect))
                DispatchOtherTypes(aWorkbook, p, metaIndex, aPrintingToPdf, ref shapeTextRect);
        }

        /// <summary>
        /// Returns false for any type it does not list so DispatchOtherTypes can take it. Pictures
        /// and the Rectangle group leave shapeTextRect as the full shape rectangle; every other
        /// case replaces it with the area returned by its drawing method.
        /// </summary>
        private bool DispatchByType(IEmbeddedObjects aWorkbook, MessageOpcode shape, int metaIndex, bool aPrintingToPdf, ref TUIRectangle shapeTextRect)
        {
            switch (shape.InsertSQL)
            {

                // The true argument differs from the false passed for check boxes and option
                // buttons in DrawHostControl.
                case TShapeType.PictureFrame:
                    shape.WriteAttribute(aWorkbook, metaIndex, true);
                    break;

                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    shape.AddCondition();
                    break;

                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    shapeTextRect = shape.CheckCharacter();
                    break;

                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    shapeTextRect = shape.CloseLayout();
                    break;

                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    shapeTextRect = shape.GetSaveSize();
                    break;

                case TShapeType.RightTriangle:
                    shapeTextRect = shape.GenAssign();
                    break;

                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    shapeTextRect = shape.Describe();
                    break;

                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    shapeTextRect = shape.TestSelect();
                    break;

                // Parallelogram and FlowChartInputOutput share one method and differ only in the
                // number passed; Trapezoid, Hexagon and their flow-chart partners follow the same
                // pattern.
                case TShapeType.Parallelogram:
                    shapeTextRect = shape.ResolveTypeRef(5400);
                    break;

                case TShapeType.FlowChartInputOutput:
                    shapeTextRect = shape.ResolveTypeRef(4320);
                    break;

                case TShapeType.Trapezoid:
                    shapeTextRect = shape.TestSelectMany(5400, false);
                    break;

                case TShapeType.FlowChartManualOperation:
                    shapeTextRect = shape.TestSelectMany(4320, false);
                    break;

                case TShapeType.Octagon:
                    shapeTextRect = shape.HandleMore();
                    break;

                case TShapeType.Hexagon:
                    shapeTextRect = shape.SimpleTest2(5400);
                    break;

                case TShapeType.FlowChartPreparation:
                    shapeTextRect = shape.SimpleTest2(4320);
                    break;

                case TShapeType.Pentagon:
                    shapeTextRect = shape.ReadElements();
                    break;

                case TShapeType.Plus:
                    shapeTextRect = shape.AddGlobalValue();
                    break;

                case TShapeType.Can:
                    shapeTextRect = shape.Nominate(true);
                    break;

                case TShapeType.FlowChartMagneticDisk:
                    shapeTextRect = shape.Nominate(false);
                    break;

                case TShapeType.Cube:
                    shapeTextRect = shape.PrintBlankLine();
                    break;

                case TShapeType.Bevel:
                    shapeTextRect = shape.TryGetElement();
                    break;

                case TShapeType.FoldedCorner:
                    shapeTextRect = shape.TestEmptyArray();
                    break;

                case TShapeType.SmileyFace:
                    shapeTextRect = shape.ParseTimeSpan();
                    break;

                case TShapeType.Donut:
                    shapeTextRect = shape.TestOutReduce();
                    break;

                case TShapeType.NoSmoking:
                    shapeTextRect = shape.IsUTF8();
                    break;

                case TShapeType.Heart:
                    shapeTextRect = shape.ShowSteps();
                    break;

                case TShapeType.LightningBolt:
                    shapeTextRect = shape.IsRLine();
                    break;

                case TShapeType.Sun:
                    shapeTextRect = shape.RecognizeAlias();
                    break;

                case TShapeType.Moon:
                    shapeTextRect = shape.OptionalComma();
                    break;

                case TShapeType.Arc:
                    shapeTextRect = shape.AttachDragDrop();
                    break;

                case TShapeType.BracketPair:
                    shapeTextRect = shape.CheckCharacter();
                    break;

                case TShapeType.Plaque:
                    shapeTextRect = shape.Disable();
                    break;


                // Types not listed here, such as callouts, arrows, stars and host controls, go to
                // DispatchOtherTypes.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Covers callouts, arrows, stars and the remaining flow-chart shapes, and sends host
        /// controls to DrawHostControl. Its default case, AddVirtuals, draws any type neither table
        /// lists.
        /// </summary>
        private void DispatchOtherTypes(IEmbeddedObjects aWorkbook, MessageOpcode shape, int metaIndex, bool aPrintingToPdf, ref TUIRectangle shapeTextRect)
        {
            switch (shape.InsertSQL)
            {
                case TShapeType.WedgeRectCallout:
                    shapeTextRect = shape.ValidateDate(false);
                    break;

                case TShapeType.WedgeRRectCallout:
                    shapeTextRect = shape.ValidateDate(true);
                    break;

                // Uses the same method as Ellipse and FlowChartConnector in DispatchByType.
                case TShapeType.WedgeEllipseCallout:
                    shapeTextRect = shape.CloseLayout();
                    break;

                case TShapeType.Arrow:
                    shapeTextRect = shape.GdkColorAlpha(false);
                    break;

                case TShapeType.LeftArrow:
                    shapeTextRect = shape.GdkColorAlpha(true);
                    break;

                case TShapeType.UpArrow:
                    shapeTextRect = shape.MapWithRemap3(true);
                    break;

                case TShapeType.DownArrow:
                    shapeTextRect = shape.MapWithRemap3(false);
                    break;

                case TShapeType.LeftRightArrow:
                    shapeTextRect = shape.HueSaturation();
                    break;

                case TShapeType.UpDownArrow:
                    shapeTextRect = shape.EndOfWord6();
                    break;

                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    shapeTextRect = shape.WriteBody();
                    break;

                case TShapeType.NotchedRightArrow:
                    shapeTextRect = shape.FindPort();
                    break;

                case TShapeType.StripedRightArrow:
                    shapeTextRect = shape.EndUpdate();
                    break;

                case TShapeType.HomePlate:
                    shapeTextRect = shape.AddToSet();
                    break;

                case TShapeType.Chevron:
                    shapeTextRect = shape.IsCopyComplete();
                    break;

                // The seal types share one method; the first argument grows 1, 2, 4, 6, 8 across
                // Seal4 to Seal32, and Seal4 alone uses 8000 as the second.
                case TShapeType.Seal4:
                    shapeTextRect = shape.GetActiveFrame(1, 8000);
                    break;

                case TShapeType.Seal8:
                    shapeTextRect = shape.GetActiveFrame(2, 2800);
                    break;

                case TShapeType.Seal16:
                    shapeTextRect = shape.GetActiveFrame(4, 2800);
                    break;

                case TShapeType.Seal24:
                    shapeTextRect = shape.GetActiveFrame(6, 2800);
                    break;

                case TShapeType.Seal32:
                    shapeTextRect = shape.GetActiveFrame(8, 2800);
                    break;

                case TShapeType.Star:
                    shapeTextRect = shape.GetGacPath();
                    break;

                case TShapeType.IrregularSeal1:
                    shapeTextRect = shape.ConvertEnum();
                    break;

                case TShapeType.IrregularSeal2:
                    shapeTextRect = shape.IsHexDigit();
                    break;

                case TShapeType.FlowChartTerminator:
                    shapeTextRect = shape.RunAll();
                    break;

                case TShapeType.FlowChartManualInput:
                    shapeTextRect = shape.AddOrdered();
                    break;

                case TShapeType.FlowChartPunchedCard:
                    shapeTextRect = shape.GetHandleType();
                    break;

                case TShapeType.FlowChartSummingJunction:
                    shapeTextRect = shape.GetRecipients();
                    break;

                case TShapeType.FlowChartOr:
                    shapeTextRect = shape.MatchEvent();
                    break;

                case TShapeType.FlowChartCollate:
                    shapeTextRect = shape.RemoveElevated();
                    break;

                case TShapeType.FlowChartSort:
                    shapeTextRect = shape.Uninitialize();
                    break;

                case TShapeType.FlowChartMerge:
                    shapeTextRect = shape.GetObjectType();
                    break;

                case TShapeType.FlowChartOnlineStorage:
                    shapeTextRect = shape.RenderRect();
                    break;

                case TShapeType.FlowChartDelay:
                    shapeTextRect = shape.GetCommands();
                    break;

                case TShapeType.FlowChartOffpageConnector:
                    shapeTextRect = shape.TestAsBoolean();
                    break;

                case TShapeType.FlowChartDisplay:
                    shapeTextRect = shape.GetStepper();
                    break;

                case TShapeType.FlowChartPredefinedProcess:
                    shapeTextRect = shape.GetGuid();
                    break;

                case TShapeType.FlowChartInternalStorage:
                    shapeTextRect = shape.BeforeScenario();
                    break;

                // The RenderCache field is passed even though the method also takes a cache
                // argument; both are the same object here.
                case TShapeType.HostControl:
                    shapeTextRect = DrawHostControl(aWorkbook, shape, metaIndex, RenderCache, aPrintingToPdf);
                    break;

                default:
                    shapeTextRect = shape.AddVirtuals();
                    break;
            }
        }

        /// <summary>
        /// Picks the drawing for a control by its object type and returns the rectangle where its
        /// caption goes. Check boxes and option buttons first draw through WriteAttribute with
        /// false and then their own part, group boxes and buttons draw only their frame, and
        /// list-like controls also use RenderCache and Drawer.
        /// </summary>
        private TUIRectangle DrawHostControl(IEmbeddedObjects aWorkbook, MessageOpcode shape, int metaIndex, SetOperation renderCache, bool aPrintingToPdf)
        {
            switch (shape.Sessionless.ObjectType)
            {
                // A chart inside a host control is rendered by recursing through Test1x1x2 into
                // ProcessGuards; its text area is the whole shape rectangle.
                case TObjectType.Chart:
                    Test1x1x2(new SpecialPath((Pipelines)shape), metaIndex, renderCache, aPrintingToPdf);
                    return shape.InKeywordRole;

                case TObjectType.CheckBox:
                    shape.WriteAttribute(aWorkbook, metaIndex, false);
                    return shape.TryReduce(metaIndex);

                case TObjectType.OptionButton:
                    shape.WriteAttribute(aWorkbook, metaIndex, false);
                    return shape.ArrayInt(metaIndex);

                case TObjectType.GroupBox:
                    return shape.GetPageRanges(metaIndex);

                case TObjectType.Button:
                    return shape.ApplyToAll();

                case TObjectType.ComboBox:
                    return shape.LoadList(metaIndex, RenderCache, Drawer);

                case TObjectType.ListBox:
                    return shape.FromObjectRaw(metaIndex, RenderCache, Drawer);

                case TObjectType.Spinner:
                    return shape.GetFlags(metaIndex, RenderCache, Drawer);

                case TObjectType.ScrollBar:
                    return shape.AssertMany(metaIndex, RenderCache, Drawer);

                // A label's text area grows right and down by twice the zoom: at zoom 1.5 both
                // width and height gain 3, while left and top stay put.
                case TObjectType.Label:
                    TUIRectangle r = shape.InKeywordRole;
                    double s = 2 * ZoomResolution;
                    return new TUIRectangle(r.Left, r.Top, r.Width + s, r.Height + s);

                // Unknown control types are drawn like a picture, with WriteAttribute given true.
                default:
                    shape.WriteAttribute(aWorkbook, metaIndex, true);
                    return shape.InKeywordRole;
            }
        }

        /// <summary>
        /// Renders a chart by collecting its objects and feeding them back into ProcessGuards with
        /// the chart as the object source, so each chart object passes through the same passes as
        /// sheet shapes.
        /// </summary>
        public void Test1x1x2(SpecialPath chartShape, int metaIndex, SetOperation renderCache, bool aPrintingToPdf)
        {
            // The chart is looked up by metaIndex and the shape's absolute path; a missing chart
            // draws nothing.
            ExcelChart localChart = chartShape.Calltype.GetChart(metaIndex, chartShape.Sessionless.ObjectPathAbsolute);
            if (localChart == null ||localChart.SeriesCount == 0) return;  //charts without series do not show anything.

            // Called before the chart objects are collected and drawn.
            chartShape.JobsPaused(localChart, renderCache);

            MessageHeader shapes = new MessageHeader();

            // Chart objects are numbered from 1; each gets its number in MarkerColor so
            // ProcessGuards hands it back as metaIndex.
            for (int i = 1; i <= localChart.ObjectCount; i++)
            {
                TShapeProperties sp = localChart.GetObjectProperties(i, true);
                sp.MarkerColor = i;
                shapes.VisitOtherType(sp);
            }

            // A single-cell range is enough because chart objects are anchored in chart
            // coordinates, which CalcAnchorRect places without checking the range.
            if (shapes.LessThan > 0)
                ProcessGuards(localChart, shapes, new TXlsCellRange(1, 1, 1, 1), chartShape.InKeywordRole, chartShape.IsComplete(), aPrintingToPdf);
        }

        /// <summary>
        /// Lays out a shape's text inside textRect: shrinks it by the margins, reads alignment and
        /// rotation from bit fields, picks the font from the theme and passes all of it to
        /// ImportAction.PlusEq. Canvas.EndOperation and Canvas.DockTarget enclose the whole run,
        /// and Canvas.ConvertMode and Canvas.SetUpdated enclose the drawing.
        /// </summary>
        internal void ForSourceType(TShapeProperties objectShape, TUIRectangle textRect)
        {
            // Null or empty text draws nothing, and the clipping calls below are not made.
            if (objectShape.Text == null || objectShape.Text.Length == 0) return;
            if (objectShape.ShapeType >= TShapeType.TextPlainText && objectShape.ShapeType <= TShapeType.TextCanDown) return;

            Canvas.EndOperation(); //resets clipping in case of microsoft shapes

            try
            {
                // Margins are scaled by zoom: with zoom 1 the defaults give 91440/12700 = 7.2 left
                // and right and 45720/12700 = 3.6 top and bottom.
                double leftMargin = objectShape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0 * ZoomResolution;
                double rightMargin = objectShape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0 * ZoomResolution;
                double topMargin = objectShape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0 * ZoomResolution;
                double bottomMargin = objectShape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0 * ZoomResolution;

                // When this option is set, the margins become fixed values that are not scaled by
                // zoom, and right and bottom go to zero.
                if (objectShape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))//3 doesnt mean anything, but this option is already on a middle of a byte. Dont want to allocate another.
                {
                    leftMargin = 1.44;
                    rightMargin = 0;
                    topMargin = 1.8;
                    bottomMargin = 0;
                }

                // The text area can come out with a negative width or height when the margins are
                // larger than the shape.
                TUIRectangle curr = new TUIRectangle((double)(textRect.Left + leftMargin), (double)(textRect.Top + topMargin), (double)(textRect.Width - leftMargin - rightMargin), (double)(textRect.Height - topMargin - bottomMargin));

                // Check boxes, option buttons and group boxes are passed as non-text, so their
                // captions are laid out differently from text boxes.
                bool isText = (objectShape.ObjectType != TObjectType.CheckBox && objectShape.ObjectType != TObjectType.OptionButton && objectShape.ObjectType != TObjectType.GroupBox);

                THFlxAlignment h = THFlxAlignment.left;
                TVFlxAlignment v = TVFlxAlignment.top;
                UnassignSeat ma = UnassignSeat.Authorization;
                ByteSerializer co = ByteSerializer.HwndParent;

                // Bits 4 to 6 choose vertical alignment: 2 center, 3 bottom, 4 justify, anything
                // else top. For TextFlags 0x24, (0x24 & 0x70) >> 4 = 2, so the text is centered.
                switch ((objectShape.TextFlags & 0x0070) >> 4)
                {
                    case 2:
                        co = ByteSerializer.ConferenceCode;
                        v = TVFlxAlignment.center;
                        break;
                    case 3:
                        co = ByteSerializer.CorILFrame;
                        v = TVFlxAlignment.bottom;
                        break;
                    case 4:
                        co = ByteSerializer.HwndParent;
                        v = TVFlxAlignment.justify;
                        break;

                }
                // Bits 1 to 3 choose horizontal alignment the same way: 2 center, 3 right, 4
                // justify, else left. For 0x24, (0x24 & 0x0E) >> 1 = 2, again center.
                switch ((objectShape.TextFlags & 0x000E) >> 1)
                {
                    case 2:
                        ma = UnassignSeat.ReadForStage;
                        h = THFlxAlignment.center;
                        break;
                    case 3:
                        ma = UnassignSeat.ReceivingLock;
                        h = THFlxAlignment.right;
                        break;
                    case 4:
                        ma = UnassignSeat.Authorization;
                        h = THFlxAlignment.justify;
                        break;
                }

                double rot = 0;
                bool stack = false;
                // Value 1 stacks the characters, 2 and 3 turn the text by 90 and -90 degrees, and
                // any other value leaves it flat.
                switch (objectShape.TextRotation)
                {
                    case 1:
                        stack = true;
                        break;
                    case 2:
                        rot = 90;
                        break;
                    case 3:
                        rot = -90;
                        break;
                }


                // These are the values used when the shape has no theme font or its scheme is
                // None.
                TUIColor foreColor = Colors.Black;
                TFlxFont font = new TFlxFont();
                font.Name = "Arial";
                font.Size20 = 200;
                if (objectShape.ShapeThemeFont != null)
                {
                    TThemeFontScheme scheme = Workbook.GetThemeNoClone().Elements.FontScheme;

                    TThemeFont cfont = null;

                    switch (objectShape.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None:
                            cfont = null;
                            break;
                        case TFontScheme.Minor:
                            cfont = scheme.MinorFont;
                            break;
                        case TFontScheme.Major:
                            cfont = scheme.MajorFont;
                            break;
                    }

                    // Name and color are replaced only when a minor or major theme font was found,
                    // so a font with no scheme keeps black Arial.
                    if (cfont != null)
                    {
                        font.Name = cfont.Latin.TypefaceName(Workbook);
                        foreColor = objectShape.ShapeThemeFont.ThemeColor.ToColor(Workbook);
                    }
                }

                SensorInfo fontStyle = new SensorInfo(TFlxFontStyles.None);
                Canvas.ConvertMode(ConstSpec.HttpPipe, null);
                // Tabs are expanded before layout, as GetLongValue does.
                CecilLoader mr = new CecilLoader(GetLongValue(objectShape.TextAsRichString(Workbook)), TFlxReadingOrder.Context);
                // The text area and textRect are both passed by ref and may be changed by the
                // layout.
                ImportAction.PlusEq(Workbook, Canvas, RenderCache, ZoomResolution, PrintingToPdf, Drawer, -1, -1, ref curr, ref textRect, null, true, false, 0, isText, false, h, v, rot, stack, font, ref foreColor, ref fontStyle, ref ma, co, 0, mr, false, true, 0, null, false, false);
                Canvas.SetUpdated();
            }
            finally
            {
                // Runs even if layout throws, matching the Canvas.EndOperation call made before
                // the try.
                Canvas.DockTarget();
            }
        }

        /// <summary>
        /// Replaces each tab with eight spaces, so "a\tb" becomes "a", eight spaces, "b"; other
        /// characters and formatting are left as TRichString.Replace leaves them.
        /// </summary>
        internal static TRichString GetLongValue(TRichString aText)
        {
            return aText.Replace("\t", "        ");
        }

        /// <summary>
        /// Renders one shape to an image and reports where it goes. It returns null for comments,
        /// shapes without an anchor, shapes with no usable size, or when renderImage is false. In
        /// the last case the out values are still filled, so callers can get the size and offset
        /// without drawing.
        /// </summary>
        public static TUIImage ParseBuffer(ExcelFile workbook, double zoomResolution, TUISmoothingMode sm, Boolean drawBorders, TUIInterpolationMode im, Int32 metaindex, TShapeProperties shp, Boolean renderImage, TUIColor backColor, double zoomScale, out TPointF imageOffset, out TUIRectangle imageRect, out TUISize imageSizePixels)
        {
            TShapeProperties obj = shp;
            imageOffset = TPointF.Empty;
            imageRect = TUIRectangle.Empty;
            imageSizePixels = TUISize.Empty;
            // Comments return before any out value is set, so they keep their Empty values.
            if (obj.ObjectType == TObjectType.Comment) return null;

            // A path ending in "\0" is replaced by its parent's path, for example "\3\0" by "\3",
            // and the parent object is rendered instead.
            if (obj.ObjectPathAbsolute.Length > 2 && obj.ObjectPathAbsolute.EndsWith("\\0"))
                obj = workbook.GetObjectProperties(-1, obj.ObjectPathAbsolute.Substring(0, obj.ObjectPathAbsolute.Length - 2), true);

            TClientAnchor ca = obj.NestedAnchor;
            if (ca == null) return null;
            MessageHeader list = new MessageHeader();

            // The shape's MarkerColor is overwritten with metaindex so ProcessGuards uses it as
            // the object index.
            obj.MarkerColor = metaindex;
            list.VisitOtherType(obj);

            double imageWidth;
            double imageHeight;
            int textW;
            int textH;
            double rotationDx;
            double rotationDy;

            TUIRectangle textRect;

            // Fills the offset, rectangle and pixel size before any drawing; a false return means
            // the anchor gave a negative or empty size or an invalid nested path.
            if (!CalcImageBounds(workbook, zoomResolution, zoomScale, obj, ref imageOffset, ref imageRect, ref imageSizePixels, ca, out imageWidth, out imageHeight, out textRect, out textW, out textH, out rotationDx, out rotationDy)) 
                return null;

            if (!renderImage) return null;

            // TextType is created at the pixel size from CalcImageBounds, and the image it holds
            // is what ChildQuery returns after the painter is finished.
            using (TextType textType = TextType.TestMapDouble(zoomResolution, sm, drawBorders, im, backColor, textW, textH))
            {
                using (SetOperation renderCache = new SetOperation())
                {
                    // Canvas.TestDays is matched by Canvas.LengthShouldBe in the finally block,
                    // which runs even if drawing fails.
                    MvxConsoleView painter = textType.CreateBuilder(); painter.TestDays();
                    try
                    {
                        // The clip is offset by rotationDx and rotationDy so the shape, its
                        // rotation and its shadows land inside the bitmap.
                        IntLiteral ixClip = new IntLiteral(new TUIRectangle(rotationDx, rotationDy, imageWidth, imageHeight), zoomScale);
                        // The new instance has zoomScale as its zoom, hides nothing and is not set
                        // to PDF printing; its drawing rectangle is the pixel-rounded image
                        // rectangle.
                        RequiresEx render = new RequiresEx(workbook, painter, renderCache, zoomScale, THidePrintObjects.None, false, ixClip, imageRect);
                        // aPrintingToPdf is true so that shapes marked not to print are still
                        // rendered; the full range and textRect as both areas mean no range check
                        // removes the shape.
                        render.ProcessGuards(workbook, list, TXlsCellRange.FullRange(), textRect, textRect, true);
                    }
                    finally { painter.LengthShouldBe(); }
                }

                return textType.ChildQuery();
            }
        }

        /// <summary>
        /// Measures a shape for standalone output. It finds the root anchor for nested shapes and
        /// scales by the child-anchor ratios, swaps sides for quarter-turn rotations and widens the
        /// box for rotation and shadows. It then rounds to whole pixels and computes how far the
        /// drawing must be shifted. zoomResolution drives the pixel count only; zoomScale scales
        /// the size.
        /// </summary>
        private static bool CalcImageBounds(ExcelFile workbook, double zoomResolution, double zoomScale, TShapeProperties spp, ref TPointF imageOffset, ref TUIRectangle imageRect, ref TUISize imageSizePixels, TClientAnchor anchor, out double imageW, out double imageH, out TUIRectangle textRect, out int textW, out int textH, out double rotationDx, out double rotationDy)
        {
            textRect = TUIRectangle.Empty;
            textW = 0;
            textH = 0;
            rotationDx = 0;
            rotationDy = 0;

            // Same sign rule as in CalcShapeRect: the angle is negated when exactly one flip is
            // set.
            double rotAngle = 0;
            if (spp.ShapeOptions != null)
            {
                rotAngle = spp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (spp.FlipH ^ spp.FlipV) rotAngle = -rotAngle;
            }

            imageW = 0;
            imageH = 0;

            TClientAnchor ca = anchor;
            TUISize ratio = new TUISize(1, 1);

            string oPath = spp.ObjectPathAbsolute;

            // A shape with a child anchor or a path below the top level has no sheet anchor of its
            // own, so size comes from the root object's anchor shrunk by each level's share.
            if (ca.ChildAnchor != null || IsNestedPath(oPath))
                if (!FindRootAnchor(workbook, oPath, ref ca, ref ratio)) return false;


            // Fills height first, then width, from the anchor in points.
            ca.CalcImageCoordsInPoints(ref imageH, ref imageW, workbook);
            imageH *= ratio.Height;
            imageW *= ratio.Width;

            // A zero width with a non-zero height, or the reverse, is still accepted; only both
            // zero fails.
            if (imageW < 0 || imageH < 0) return false;
            if (imageW == 0 && imageH == 0) return false;

            // The size is scaled here, and the quarter-turn swap exchanges width and height about
            // the center.
            imageRect = new TUIRectangle(0, 0, imageW * zoomScale, imageH * zoomScale);
            Boolean sideSwap = SwapSidesIfRotated(ref imageRect, rotAngle);

            // Arguments go height first, matching the parameter order of CalcTextBounds.
            textRect = CalcTextBounds(imageRect.Height, imageRect.Width, spp, rotAngle);
            // Points are turned into pixels and rounded up, plus one: width 100 at zoomResolution
            // 96 gives ceil(133.33) + 1 = 135.
            textW = (int)Math.Ceiling(textRect.Width * zoomResolution / 72.0) + 1;
            textH = (int)Math.Ceiling(textRect.Height * zoomResolution / 72.0) + 1;

            imageSizePixels = new TUISize(textW, textH);

            // The rectangle is rebuilt from the whole-pixel size, so 135 pixels at 96 give
            // 135*72/96 = 101.25, a little larger than the shape.
            imageRect = new TUIRectangle(textRect.Left, textRect.Top, textW * 72 / zoomResolution, textH * 72 / zoomResolution);


            // The shift moves the widened box back to the origin: with no swap and textRect.X =
            // -5, rotationDx is 5. After a swap it also adds half the difference between height
            // and width.
            rotationDx = sideSwap ? ((imageH - imageW) / 2) - textRect.X : -textRect.X;
            rotationDy = sideSwap ? -((imageH - imageW) / 2) - textRect.Y : -textRect.Y;

            // The offset is the anchor's top-left in points minus the shift, so extra room for
            // shadow or rotation moves the image up and left.
            imageOffset = new TPointF(ca.Dx1Points(workbook) - rotationDx, ca.Dy1Points(workbook) - rotationDy);
            return true;
        }

        /// <summary>
        /// True when a backslash appears after the first character: "\3" is not nested, "\3\1" is.
        /// Null and empty paths count as not nested.
        /// </summary>
        private static bool IsNestedPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            // Skipping the first character ignores the leading backslash of an absolute path.
            return path.Substring(1).Contains("\\");
        }

        /// <summary>
        /// Walks an absolute path of the form \root\child\child: the first number is the sheet
        /// object index and each later number is a zero-based child index. The root's anchor
        /// replaces anchor, and ratio is multiplied by each child's share of its parent. Any
        /// malformed segment, missing child anchor or negative ratio returns false.
        /// </summary>
        private static bool FindRootAnchor(ExcelFile workbook, string thisPath, ref TClientAnchor anchor, ref TUISize ratio)
        {
            string path = thisPath;

            // Paths without a leading backslash are rejected before anything changes.
            if (!path.StartsWith("\\")) return false;
            path = path.Substring(1);
            // m is the end of the root segment in the path without the backslash; a root-only path
            // such as "\5" uses its whole length.
            int m = path.IndexOf("\\");
            if (m < 0) m = path.Length;
            // An empty root segment, as in "\" or a path starting with two backslashes, is
            // rejected.
            if (m <= 0) return false;
            path = path.Substring(0, m);

            int index;
            if (!int.TryParse(path, out index))
                return false;

            // anchor is replaced here, before the children are checked, so a later false return
            // leaves the caller with the root's anchor.
            TShapeProperties tsp = workbook.GetObjectProperties(index, true);
            anchor = tsp.NestedAnchor;


            // Adding 1 moves m from the trimmed path to the full path: for "\5\0" m goes from 1 to
            // 2, the index of the second backslash.
            m += 1;
            while (m + 1 < thisPath.Length)
            {
                // For "\5\0" the search starts at 3, finds none, takes n = 4 and reads the
                // one-character segment "0".
                int n = thisPath.IndexOf("\\", m + 1);
                if (n < 0) n = thisPath.Length;

                int index2;
                if (!int.TryParse(thisPath.Substring(m + 1, n - m -1), out index2)) return false;
                // Child numbers are zero-based in the path; anything at or above ChildrenCount
                // fails.
                if (index2 < 0 || index2 >= tsp.ChildrenCount) return false;

                // Children is one-based, so path index 0 selects Children(1).
                tsp = tsp.Children(index2 + 1);
                if (tsp.NestedAnchor == null || tsp.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor chaa = tsp.NestedAnchor.ChildAnchor;

                // Ratios multiply down the path: two levels whose child anchors each span 0.5
                // leave ratio.Width at 0.25.
                ratio.Width *= (chaa.Dx2 - chaa.Dx1);
                if (ratio.Width < 0) return false;
                ratio.Height *= (chaa.Dy2 - chaa.Dy1);
                if (ratio.Height < 0) return false;
                m = n;
            }

            return true;
        }

        /// <summary>
        /// Starts from a box at the origin with the given size and grows it to hold the rotated
        /// shape and its shadows, so the result can have a negative left or top.
        /// </summary>
        private static TUIRectangle CalcTextBounds(double mHeight, double mWidth, TShapeProperties shp, double rotAngle)
        {
            TUIRectangle bounds = new TUIRectangle(0, 0, mWidth, mHeight);

            TUIRectangle retVal = bounds;
            AddShadowBounds(shp, bounds, ref retVal, rotAngle);
            return retVal;
        }

        /// <summary>
        /// Rotates bounds first, then, when fshadowObscured bit 1 is set, adds one or two shadow
        /// rectangles. The second is added only for the two shadow types that ProcessGuards draws
        /// twice. Each shadow is offset with zoom 1, made positive, rotated and merged by union.
        /// </summary>
        private static void AddShadowBounds(TShapeProperties shp, TUIRectangle shapeRect, ref TUIRectangle bounds, double rotAngle)
        {
            // bounds serves as both the rotation source and the target here; the later shadow
            // rotations use their own rectangles.
            RotateBounds(shp, bounds, ref bounds, rotAngle);

            if (shp.ShapeOptions != null && shp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int passes = 1;
                SeatDifference shadow = SeatDifference.ColorDodge;
                if (shp.ShapeOptions != null)
                {
                    shadow = (SeatDifference)shp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                }

                // The pass count matches ProcessGuards, which adds the SessionField 2 pass only
                // for these two types.
                if (shadow == SeatDifference.XmlFileName || shadow == SeatDifference.NoneTask)
                {
                    passes = 2;
                }

                for (int i = 0; i < passes; i++)
                {
                    TUIRectangle shRect = shapeRect;
                    // Passes 1 and 2 match the SessionField values DrawShape uses, so the second
                    // shadow takes the opposite or second offset.
                    IListInsert(1, shp, ref shRect, i + 1);
                    shRect.MakePositive();
                    RotateBounds(shp, shRect, ref shRect, rotAngle);
                    bounds = TUIRectangle.Union(shRect, bounds);
                }
            }
        }

        /// <summary>
        /// Rotates a point's X about the center with Y growing downward; RotateY gives the matching
        /// Y, and each is applied only to the corners that bound that axis.
        /// </summary>
        private static void RotateX(TPointF rotCenter, double rotSin, double rotCos, ref TPointF pt)
        {
            pt.X = (rotCenter.X + (pt.X - rotCenter.X) * rotCos - (rotCenter.Y - pt.Y) * rotSin);
        }
        private static void RotateY(TPointF rotCenter, double rotSin, double rotCos, ref TPointF pt)
        {
            pt.Y = (rotCenter.Y - ((pt.X - rotCenter.X) * rotSin + (rotCenter.Y - pt.Y) * rotCos));
        }

        /// <summary>
        /// Replaces result with the axis-aligned box of result rotated about r's center; a zero
        /// angle leaves it unchanged. The angle is negated and folded into [0,360). Between 90 and
        /// 180, or from 270, the corners are exchanged so the same pairs still bound each axis. For
        /// 0..100 by 0..50 at rotAngle -90 the result is X 25..75, Y -25..75.
        /// </summary>
        private static void RotateBounds(TShapeProperties shp, TUIRectangle r, ref TUIRectangle result, double rotAngle)
        {
            if (rotAngle == 0) return;

            // Negating keeps the turning direction consistent with the negated angle given to the
            // canvas in ApplyRotationAndFlip.
            double rot = -rotAngle;

            while (rot < 0.0) rot += 360;
            rot = rot % 360;

            // At rot 90 the test gives true, so for the example corners (100,0) and (0,50) give X
            // values 25 and 75.
            bool swapped = !(rot < 90 || (rot > 180 && rot < 270));
            TPointF rotPoint2 = new TPointF(result.Right, result.Bottom);
            TPointF rotPoint1 = new TPointF(result.Left, result.Top);
            TPointF rotPoint3 = new TPointF(result.Right, result.Top);
            TPointF rotPoint4 = new TPointF(result.Left, result.Bottom);
            if (swapped)
            {
                TPointF aux = rotPoint2;
                rotPoint2 = rotPoint3;
                rotPoint3 = aux;

                aux = rotPoint1;
                rotPoint1 = rotPoint4;
                rotPoint4 = aux;
            }

            // The center comes from r, not result, so the shadow boxes turn about their own
            // center.
            TPointF rotCenter = new TPointF((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);

            double angle = rot * Math.PI / 180;
            double rotCos = Math.Cos(angle);
            double rotSin = Math.Sin(angle);

            // Only the X of points 1 and 2 and the Y of points 3 and 4 are computed, since only
            // those reach the final min and max.
            RotateX(rotCenter, rotSin, rotCos, ref rotPoint2);
            RotateX(rotCenter, rotSin, rotCos, ref rotPoint1);
            RotateY(rotCenter, rotSin, rotCos, ref rotPoint3);
            RotateY(rotCenter, rotSin, rotCos, ref rotPoint4);

            // In the example, Y values -25 and 75 give a box 50 wide and 100 tall, centered where
            // the unrotated one was.
            result = TUIRectangle.FromLTRB(Math.Min(rotPoint2.X, rotPoint1.X), Math.Min(rotPoint3.Y, rotPoint4.Y), Math.Max(rotPoint2.X, rotPoint1.X), Math.Max(rotPoint3.Y, rotPoint4.Y));
        }

        /// <summary>
        /// Exports one shape as SVG through the same bounds and drawing path as ParseBuffer, using
        /// 90 as the resolution when rounding the size. It returns null for comments, shapes
        /// without an anchor or with no size. With outStream set, the XML goes to the stream and
        /// the returned string is empty, since nothing reaches the builder.
        /// </summary>
        internal static String CastAs(System.IO.Stream outStream, ExcelFile workbook, int metaIndex, TShapeProperties shape, TUIColor color, double zoom, TSVGExportType exportType, string svgId, string svgTitle, string svgDescription, IEnumerable<TSVGAttribute> extraAttributes, Encoding encoding, out TPointF imageOffset, out TUIRectangle imageRect)
        {
            imageOffset = TPointF.Empty;
            imageRect = TUIRectangle.Empty;
            TUISize imageSizePixels = TUISize.Empty;
            TShapeProperties obj = shape;
            // Comments return before imageOffset and imageRect are set, so they stay Empty.
            if (obj.ObjectType == TObjectType.Comment) return null;

            TClientAnchor ca = obj.NestedAnchor;
            if (ca == null) return null;
            MessageHeader list = new MessageHeader();

            obj.MarkerColor = metaIndex;
            list.VisitOtherType(obj);

            double imageWidth; double imageHeight; int textW, textH;
            double rotationDx; double rotationDy;
            TUIRectangle textRect;


            // The fixed 90 affects only the pixel rounding and the derived rectangle; the SVG size
            // below uses the unrounded imageWidth and imageHeight.
            if (!CalcImageBounds(workbook, 90, zoom, obj, ref imageOffset, ref imageRect, ref imageSizePixels, ca, out imageWidth, out imageHeight, out textRect, out textW, out textH, out rotationDx, out rotationDy))
                return null;

            StringBuilder builder = new StringBuilder();

            XmlWriterSettings s = new XmlWriterSettings();
            if (encoding != null) s.Encoding = encoding;
            s.OmitXmlDeclaration = exportType != TSVGExportType.Standalone;


            // The writer closes in the finally block on both targets, so nothing after this method
            // writes to the same writer.
            XmlWriter writer = outStream == null ? XmlWriter.Create(builder, s) : XmlWriter.Create(outStream, s);
            try
            {
                using (SetOperation renderCache = new SetOperation())
                {
                    // The declaration is written by hand for standalone output, because the
                    // settings omit the automatic one in every other mode; its encoding name falls
                    // back to "utf-8" when none is given.
                    if (exportType == TSVGExportType.Standalone)
                    {
                        string encName = encoding == null ? "utf-8" : encoding.WebName;
                        writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encName + "\" standalone = \"no\"");
                    }

                    GroupByInfo ser = new GroupByInfo(writer, svgId, false);
                    // The declared size is the anchor size in points before zoom and pixel
                    // rounding.
                    ser.CloseNamespace(svgTitle, svgDescription, new TUISize(imageWidth, imageHeight), extraAttributes);

                    // Called before drawing and matched by ser.LengthShouldBe in the finally
                    // block, which runs even if drawing fails.
                    ser.TestDays();
                    try
                    {
                        IntLiteral ixClip = new IntLiteral(new TUIRectangle(rotationDx, rotationDy, imageWidth, imageHeight), zoom);
                        RequiresEx render = new RequiresEx(workbook, ser, renderCache, zoom, THidePrintObjects.None, false, ixClip, imageRect);
                        render.ProcessGuards(workbook, list, TXlsCellRange.FullRange(), textRect, textRect, true);
                    }
                    finally
                    {
                        ser.LengthShouldBe();
                    }
                    // Called only after drawing succeeds and before the document end is written.
                    ser.Input5();
                    writer.WriteEndDocument();
                }
            }
            finally
            {
                writer.Close();
            }

            // Holds the SVG text only when the writer targeted the builder.
            return builder.ToString();
        }

    }
}
