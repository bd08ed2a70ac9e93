/*
 * Renders the drawing objects of a sheet or chart, such as shapes, groups, form controls and
 * embedded charts, onto a ScaleFactor surface. DrawShapes walks a Cursor of shape properties and
 * calls DrawAnchoredShape several times per shape, each time with different DbUtil layer settings:
 * the offset shadow passes come first, and a final Contributor.StateHidden pass draws the body,
 * hyperlink and text. DrawAnchoredShape resolves the anchor rectangle and rotation and pushes a
 * rotation transform. It then dispatches on shape or object type to the SeatAssignment helpers,
 * recurses into group children and pops the transform in finally blocks. The static entry points
 * GetMaster and UpdateSize draw a single shape into an image adapter or an SVG XmlWriter. Both
 * size the page through GetRenderAreas, which accounts for nested group scaling, rotation and
 * shadow extents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the context shared by every call in one drawing run: the workbook, the target surface,
    /// the EofReached object, the zoom-like line cursor, the hide flags and the MemberExpr that
    /// maps cell anchors to surface rectangles. The constructor takes each value as given and
    /// checks none of them.
    /// </summary>
    internal class LeafArgList
    {
        #region Private Members
        /// <summary>
        /// Workbook used for theme fonts and colors, and passed to every shape helper as its owner
        /// file.
        /// </summary>
        private ExcelFile FEcf;
        /// <summary>
        /// Target surface for all drawing calls; begin and end calls on it are paired through
        /// try/finally blocks throughout the class.
        /// </summary>
        private ScaleFactor FSv;
        private EofReached FFReached;

        /// <summary>
        /// Used as the zoom when PreRotateText1 shifts shadows, and passed to the shape helpers;
        /// the static entry points fill it with their aDpiY argument.
        /// </summary>
        private double FLineCursor;
        /// <summary>
        /// Two flag bits are tested here: Images makes DrawShapes return at once, and Hyperlynks
        /// turns off hyperlink areas in the final pass.
        /// </summary>
        private THidePrintObjects FHidden;
        private bool FSkipAutoPrint;
        /// <summary>
        /// Maps cell-anchored shapes to surface rectangles through SyncUpBase; the static entry
        /// points supply a FileInfoHelper built over the shape's own area.
        /// </summary>
        private MemberExpr FPar;
        #endregion

        /// <summary>
        /// Equals the inset of 5 that GetAnchorRect applies on each side of the chart area for
        /// chart-coordinate anchors.
        /// </summary>
        internal const double ChartAreaMargin = 5d;

        internal LeafArgList(ExcelFile aEcf, ScaleFactor aSv, EofReached aFReached, double aLineCursor, THidePrintObjects aHidden, bool aSkipAutoPrint, MemberExpr aPar)
        { 
            FEcf = aEcf;
            FSv = aSv;
            FFReached = aFReached;
            FLineCursor = aLineCursor;
            FHidden = aHidden;
            FSkipAutoPrint = aSkipAutoPrint;
            FPar = aPar;
        }


        /// <summary>
        /// Normalises the angle into 0..360 and, for angles in 45..135 or 225..315, swaps width and
        /// height about the rectangle's centre, returning true. For example, X=0, Y=0, W=100, H=40
        /// at 90 degrees has centre (50,20) and becomes X=30, Y=-30, W=40, H=100. Other angles
        /// leave the rectangle alone and return false, so -90 (which becomes 270) swaps while 30
        /// does not.
        /// </summary>
        private static bool RotateRectAngle(ref TUIRectangle r, double aRotateAngle)
        {
            while (aRotateAngle < 0.0) aRotateAngle += 360;
            // After the loop the angle is not negative, so the modulo only has to fold values of
            // 360 and above, for example 450 to 90.
            aRotateAngle %= 360;

            if (aRotateAngle >= 45 && aRotateAngle < 135 || aRotateAngle >= 225 && aRotateAngle < 315)
            {
                double cx = r.X + r.Width / 2.0;
                double cy = r.Y + r.Height / 2.0;
                double w2 = r.Width / 2.0;
                double h2 = r.Height / 2.0;
                r.X = cx - h2;
                r.Y = cy - w2;
                double tw = r.Width;
                r.Width = r.Height;
                r.Height = tw;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chart-coordinate anchors take Col and Row on a 0..4000 scale across the chart area inset
        /// by 5 on each side. With chartArea (0,0,410,210), Col1=0 gives left 5, Col2=4000 gives
        /// 405 and Row2=2000 gives 5+200*2000/4000=105. Cell anchors that lie entirely outside
        /// VisibleCells return false, with retValue left empty; the others go through
        /// FPar.SyncUpBase. Both kinds then receive the child-anchor adjustment and the rotation
        /// swap.
        /// </summary>
        private bool GetAnchorRect(TClientAnchor anchor, TXlsCellRange VisibleCells, TUIRectangle chartArea, double rotateAngle, out TUIRectangle retValue)
        {
            retValue = TUIRectangle.Empty;
            var a = anchor;
            if (a.ChartCoords)
            {
                retValue = TUIRectangle.FromLTRB(chartArea.Left + 5 + (chartArea.Width - 10) * a.Col1 / 4000, chartArea.Top + 5 + (chartArea.Height - 10) * a.Row1 / 4000,
                     chartArea.Left + 5 + (chartArea.Width - 10) * a.Col2 / 4000, chartArea.Top + 5 + (chartArea.Height - 10) * a.Row2 / 4000);
            }
            else
            {
                // The anchor starts after the last visible column or row.
                if (a.Col1 > VisibleCells.Right || a.Row1 > VisibleCells.Bottom) return false;
                // The anchor ends before the first visible column or row.
                if (a.Col2 < VisibleCells.Left || a.Row2 < VisibleCells.Top) return false;
                retValue = FPar.SyncUpBase(VisibleCells, chartArea, a);
            }

            // Applied after either branch, so group-child offsets apply to chart and cell anchors
            // alike, and before the swap, so the swap works on the final child rectangle.
            retValue = anchor.CalcChildRect(retValue);
            RotateRectAngle(ref retValue, rotateAngle);
            return true;
        }

        /// <summary>
        /// Draws every visible, non-comment shape in aAc. Shapes without the Print flag are drawn
        /// only when shadowsOnly is true, and GetMaster and UpdateSize pass true. Each shape is
        /// bracketed by TestEndObject and GetArgNames on the surface. Between them come the shadow
        /// passes on a local DbUtil, with an EndExecute in finally if clipping began, and then the
        /// final StateHidden pass for body, hyperlink and text.
        /// </summary>
        public void DrawShapes(IEmbeddedObjects aFEcf, Cursor aAc, TXlsCellRange visibleCells, TUIRectangle chartArea, bool shadowsOnly)
        {
            if ((FHidden & THidePrintObjects.Images) != 0) return;

            // Difference is the number of shapes in the cursor, read by index from 0.
            for (int k = 0; k < aAc.Difference; k++)
            {
                TShapeProperties sp = aAc[k];
                // The ServerLock value goes on as the object index: DrawChart, GetMaster and
                // UpdateSize store an index there before they add the shape to a cursor.
                int shapeZ = sp.ServerLock;

                // The single & and | are boolean operators here: visible, and either printable or
                // shadowsOnly, and not a comment.
                if (sp.Visible & (sp.Print | shadowsOnly) && sp.ObjectType != TObjectType.Comment)
                {
                    // Opens a per-shape object of a kind chosen by GetMutexName; GetArgNames
                    // closes it after the final pass.
                    FSv.TestEndObject(GetMutexName(sp.ObjectType), sp.GetAlternateText());

                    // retChanged becomes true only when the Exclude pass actually starts clipping
                    // through FSv.Failure, so EndExecute in the finally block is called exactly
                    // when a clip was opened, even if drawing throws.
                    bool retChanged = false;
                    bool retChangedHyper = false;
                    try
                    {
                        //Shadow
                        var LocalDrawing = new DbUtil(Contributor.SeqRange2, 1);
                        // The Exclude pass applies no shadow offset, because PreRotateText1 runs
                        // only when clipping is None. A shape without a shadow draws nothing here,
                        // but one with a shadow starts the clip at its own rectangle.
                        DrawAnchoredShape(aFEcf, shapeZ, sp, visibleCells, chartArea, LocalDrawing, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref retChanged, shadowsOnly, false);

                        //Apparently only fmShadowTypeOffsetDouble and fmShadowTypePerspectiveDouble use second shadow type.
                        LocalDrawing.FullMutex = Contributor.SubSub;
                        // The default when the shape has no options; AsLong also falls back to 0
                        // when the option is absent.
                        NullConstant shadowType = NullConstant.MarkMap;
                        if (sp.ShapeOptions != null)
                        {
                            shadowType = (NullConstant)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                        }

                        // Only these two shadow types have a second shadow; the value 2 in
                        // LastFlushSize makes PreRotateText1 read the second offset options.
                        if (shadowType == NullConstant.StateBlocked || shadowType == NullConstant.Destination)
                        {
                            LocalDrawing.LastFlushSize = 2;
                            DrawAnchoredShape(aFEcf, shapeZ, sp, visibleCells, chartArea, LocalDrawing, TClippingStyle.None, TUIRectangle.Empty, false, ref retChangedHyper, shadowsOnly, false);
                        }

                        // The first shadow is drawn after the second one, using the primary
                        // offset.
                        LocalDrawing.LastFlushSize = 1;
                        DrawAnchoredShape(aFEcf, shapeZ, sp, visibleCells, chartArea, LocalDrawing, TClippingStyle.None, TUIRectangle.Empty, false, ref retChangedHyper, shadowsOnly, false);
                    }
                    finally
                    {
                        // Closes the clip opened in the Exclude pass; the flag stays false for
                        // shapes that never clipped.
                        if (retChanged) FSv.EndExecute();
                    }

                    // The flag name is used as declared; when that bit is set, hyperlink areas are
                    // skipped.
                    bool drawHyperlinks = (FHidden & THidePrintObjects.Hyperlynks) == 0;
                    // A fresh DbUtil in StateHidden mode is the final pass: GetAnchorInfo1 always
                    // runs, no shadow offset is applied, and only this pass emits hyperlinks and
                    // text.
                    DrawAnchoredShape(aFEcf, shapeZ, sp, visibleCells, chartArea, new DbUtil(Contributor.StateHidden, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref retChangedHyper, shadowsOnly, drawHyperlinks);
                    // Closes the object opened by TestEndObject for this shape.
                    FSv.GetArgNames();
                }
            }
        }

        /// <summary>
        /// Charts get AnnotationSym.Specials and every other object type gets AnnotationSym.Helper.
        /// </summary>
        private AnnotationSym GetMutexName(TObjectType t)
        {
            switch (t)
            {
                case TObjectType.Chart:
                    return AnnotationSym.Specials;

                default:
                    return AnnotationSym.Helper;
            }
        }

        /// <summary>
        /// Reads the 16.16 Rotation option and negates it when exactly one of FlipH and FlipV is
        /// set. With useParentRect the group outline's prevRect is the base for the child anchor,
        /// and hasAnchor is always true. Otherwise GetAnchorRect decides, and it can report an
        /// off-screen cell anchor. needsRotation is set only when there is an anchor and the angle
        /// is not zero.
        /// </summary>
        private void GetAnchorInfo1(TXlsCellRange visibleCells, TUIRectangle chartArea, TShapeProperties sp, TUIRectangle prevRect, bool useParentRect, out TUIRectangle outRect, out double rotateAngle, out bool hasAnchor, out bool needsRotation)
        {
            needsRotation = false;
            outRect = new TUIRectangle(0,0,0,0);

            rotateAngle = 0;

            if (sp.ShapeOptions != null)
            {
                rotateAngle = sp.ShapeOptions.As1616(TShapeOption.Rotation,0);

                // With Rotation 30 and only FlipH set the angle becomes -30; with both flips set
                // it stays 30.
                if (sp.FlipH ^ sp.FlipV)
                {
                    rotateAngle = -rotateAngle;
                }
            }

            hasAnchor = false;
            if (sp.Anchor != null)
            {
                if (useParentRect)
                {
                    hasAnchor = true;
                    outRect = prevRect;
                    outRect = sp.Anchor.CalcChildRect(outRect);
                    // The same width and height swap as in GetAnchorRect, so nested shapes rotated
                    // near 90 or 270 degrees get a turned box.
                    RotateRectAngle(ref outRect, rotateAngle);
                }
                else
                    hasAnchor = GetAnchorRect(sp.Anchor, visibleCells, chartArea, rotateAngle, out outRect);
            }

            if (rotateAngle != 0 && hasAnchor) needsRotation = true;

        }

        /// <summary>
        /// Puts the surface into the mode set by SwitchMode6 and registers a rotation by the
        /// negated angle about the rectangle's centre; a rectangle from L=10,T=0 to R=50,B=20
        /// rotates about (30,10). Every caller undoes it with GetForeground in a finally block.
        /// </summary>
        private void PreRotate1(double aRotateAngle, TUIRectangle chartRect)
        {
            FSv.SwitchMode6();
            FSv.CacheInMemory((chartRect.Left + chartRect.Right) / 2, (chartRect.Top + chartRect.Bottom) / 2, -aRotateAngle);
        }

        /// <summary>
        /// Maps all four corners through the surface's current transform and returns their bounding
        /// box. A rectangle rotated by the active transform therefore gets an axis-aligned area,
        /// which is what the hyperlink call needs.
        /// </summary>
        private static TUIRectangle PostRotate(TUIRectangle aChartRect, ScaleFactor SV)
        {
            TPointF p1 = SV.PartialCycle(new TPointF(aChartRect.Left, aChartRect.Top));
            TPointF p2 = SV.PartialCycle(new TPointF(aChartRect.Right, aChartRect.Top));
            TPointF p3 = SV.PartialCycle(new TPointF(aChartRect.Left, aChartRect.Bottom));
            TPointF p4 = SV.PartialCycle(new TPointF(aChartRect.Right, aChartRect.Bottom));

            double l = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double r = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            double t = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double b = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            return TUIRectangle.FromLTRB(l, t, r, b);
        }

        /// <summary>
        /// Moves the rectangle by the shadow offset scaled by zoom; the default of 25400 gives
        /// 25400/12700 = 2 units per unit of zoom to the right and down. For shadow 2 of the two
        /// double types, the second offsets default to the negated first ones, so -2,-2. The
        /// callers shown only reach this when ShapeOptions is not null.
        /// </summary>
        internal static void PreRotateText1(double zoom, TShapeProperties sp, ref TUIRectangle spRect, int shadowId)
        {
            var shadowType = (NullConstant)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);

            var shadowOffsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            var shadowOffsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            if (shadowId == 2 && (shadowType == NullConstant.StateBlocked || shadowType == NullConstant.Destination))
            {
                shadowOffsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -shadowOffsetX);
                shadowOffsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -shadowOffsetY);
            }

            // This shadow type also scales the shadow. For width 100, scaleX 0.8 and an X origin
            // that is not -0.5, xOff = 2*zoom + 100*0.2 = 2*zoom + 20, and the width becomes 80.
            if (shadowType == NullConstant.SingleNodeJs)
            {
                double scaleX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double scaleY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);

                double xOff = shadowOffsetX / 12700.0 * zoom;
                double yOff = shadowOffsetY / 12700.0 * zoom;

                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5) xOff += spRect.Width * (1 - scaleX);
                if (sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5) yOff += spRect.Height * (1 - scaleY);

                spRect.X += xOff;
                spRect.Y += yOff;

                spRect.Width *= scaleX;
                spRect.Height *= scaleY;
            }
            else
            {
                spRect.X += shadowOffsetX / 12700.0 * zoom;
                spRect.Y += shadowOffsetY / 12700.0 * zoom;
            }
        }

        /// <summary>
        /// Draws one shape and, recursively, its group children within one pass. It resolves the
        /// anchor, applies the shadow offset in shadow passes and pushes a rotation. It then draws
        /// text effects, a custom geometry or a primitive, and adds the hyperlink in the final
        /// pass. Text that rotates with the shape is drawn before the rotation is popped, and
        /// upright text after it. clipStarted is passed by reference so that the first shape to
        /// clip in a pass is the only one that starts the clip.
        /// </summary>
        private void DrawAnchoredShape(IEmbeddedObjects aFEcf, int shapeZ, TShapeProperties sp, TXlsCellRange visibleCells, TUIRectangle chartArea, DbUtil utilityLayers, TClippingStyle clipping, TUIRectangle prevRect, bool hasParentRect, ref bool clipStarted, bool onlyShadows, bool drawHyperlinks)
        {
            TUIRectangle chartTextRect = new TUIRectangle(0, 0, 0, 0);
            double rotate = 0;
            bool hasAnchor = false;
            bool hasRotatatedText = false;
            bool shouldDraw = true;

            // In shadow passes the anchor is resolved only when option index 1 of fshadowObscured
            // is set. Otherwise hasAnchor stays false and this shape draws nothing, though its
            // children are still visited.
            if (utilityLayers.FullMutex == Contributor.StateHidden || sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                GetAnchorInfo1(visibleCells, chartArea, sp, prevRect, hasParentRect, out chartTextRect, out rotate, out hasAnchor, out hasRotatatedText);
            }

            // Shadow passes only: the final pass never enters this block.
            if (hasAnchor && utilityLayers.FullMutex != Contributor.StateHidden)
            {
                // The Exclude pass keeps the unshifted rectangle, and the None passes shift it by
                // shadow 1 or 2 as chosen by LastFlushSize.
                if (clipping == TClippingStyle.None) PreRotateText1(FLineCursor, sp, ref chartTextRect, utilityLayers.LastFlushSize);

                // HasShadow reads bit index 0 and needs ShapeOptions to be non-null, which the
                // left operand guarantees.
                if (sp.ShapeOptions != null && HasShadow(sp))
                {
                    utilityLayers.FullMutex = Contributor.SeqRange2;
                }
                else
                {
                    // A shape without a shadow still reaches here in the None passes but is
                    // skipped in the Exclude pass.
                    shouldDraw = clipping == TClippingStyle.None;
                }
            }

            // Popped in the finally block at the end of the method, so the transform stack stays
            // balanced if drawing throws.
            if (hasRotatatedText) PreRotate1(rotate, chartTextRect);
            // Defaults to the anchor rectangle; shape helpers that return their own text area
            // replace it.
            TUIRectangle chartRect = chartTextRect;
            try
            {
                if (hasAnchor && shouldDraw)
                {
                    // Only the first drawn shape in a clipped pass opens the clip; the ref flag
                    // carries this through the recursion back to DrawShapes, which ends it.
                    if (!clipStarted && clipping != TClippingStyle.None)
                    {
                        clipStarted = true;
                        FSv.Failure();
                    }

                    // Relies on the enum order: every TShapeType from TextPlainText through
                    // TextCanDown inclusive gets the text-effect drawing.
                    if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
                    {
                        new UrlFixture(FSv, FEcf, sp, utilityLayers, chartTextRect, FLineCursor, clipping).AddTool();
                    }

                    // Shapes with Constant set, other than picture frames and host controls, go
                    // through Association, which returns the text rectangle. All others go to the
                    // primitive dispatch.
                    if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.Constant != null)
                    {
                        chartRect = new Association(FSv, FEcf, sp, utilityLayers, chartTextRect, FLineCursor, clipping).SetupInput();
                    }
                    else
                    {
                        Primitives1(aFEcf, shapeZ, sp, utilityLayers, clipping, onlyShadows, ref chartTextRect, ref chartRect);
                    }

                    //Hyperlink
                    if (drawHyperlinks && utilityLayers.FullMutex == Contributor.StateHidden && sp.ShapeOptions != null)
                    {
                        // The hyperlink is read from the pihlShape option, which may be absent.
                        THyperLink h = (THyperLink)sp.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
                        if (h != null)
                        {
                            // Taken while the shape's rotation is still active, so the area covers
                            // the rotated shape.
                            TUIRectangle rot = PostRotate(chartTextRect, FSv);
                            // Links into the current workbook and links with empty text add no
                            // area.
                            if (h.LinkType != THyperLinkType.CurrentWorkbook && h.Text != null && h.Text.Length > 0) FSv.ReadMeta(rot.X, rot.Y, rot.Width, rot.Height, h.Text, h.Hint);
                        }
                    }
                }

                // Children are numbered from 1. When there are at least two and child 1 is a
                // NotPrimitive outline, its rectangle becomes the base for every later child.
                // Drawing starts at child 2.
                if (sp.ChildrenCount > 0)
                {
                    TUIRectangle outlineRect;
                    bool outlineHasAnchor = false;
                    double outlineAngle = 0;
                    bool outlineHasRotatedText = false;

                    try
                    {
                        //Check if first object is a group outline.
                        if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            TShapeProperties ol = sp.Children(1);

                            // The outline is resolved against the enclosing prevRect, so nested
                            // groups keep shrinking the base rectangle level by level.
                            GetAnchorInfo1(visibleCells, chartArea, ol, prevRect, hasParentRect, out outlineRect, out outlineAngle, out outlineHasAnchor, out outlineHasRotatedText);

                            // The outline's rotation wraps the whole child loop and is popped in
                            // the inner finally block.
                            if (outlineHasRotatedText) PreRotate1(outlineAngle, outlineRect);

                            prevRect = outlineRect;
                            hasParentRect = true;
                        }

                        for (int i = 2; i <= sp.ChildrenCount; i++)
                        {
                            TShapeProperties sc = sp.Children(i);

                            // Children share this pass's layers, clipping and clip flag, and get
                            // the outline as parent rectangle once one was found.
                            DrawAnchoredShape(aFEcf, shapeZ, sc, visibleCells, chartArea, utilityLayers, clipping, prevRect, hasParentRect, ref clipStarted, onlyShadows, drawHyperlinks);
                        }
                    }
                    finally
                    {
                        // Pops only the outline rotation pushed above; the shape's own rotation is
                        // popped by the outer finally block.
                        if (outlineHasRotatedText) FSv.GetForeground();
                    }
                }
                //Text
                
                if (hasAnchor && utilityLayers.FullMutex == Contributor.StateHidden && sp.RotateTextWithShape) AddDelegate(sp, chartRect);
                
            }
            finally
            {
                // Pops the rotation pushed before the try block.
                if (hasRotatatedText) FSv.GetForeground();
            }

            // Runs after the rotation is popped, so text that does not rotate with the shape is
            // laid out upright in the same rectangle.
            if (hasAnchor && utilityLayers.FullMutex == Contributor.StateHidden && !sp.RotateTextWithShape) AddDelegate(sp, chartRect);
        }

        /// <summary>
        /// Bit index 0 of fshadowObscured; ShapeOptions must not be null.
        /// </summary>
        private bool HasShadow(TShapeProperties sp)
        {
            return sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }
   
        /// <summary>
        /// Builds one SeatAssignment for the shape and passes it to Primitives7; only when that
        /// method does not know the type does Primitives8, which has a catch-all case, handle it.
        /// </summary>
        private void Primitives1(IEmbeddedObjects aFEcf, int shapeZ, TShapeProperties sp, DbUtil utilityLayers, TClippingStyle clipping, bool onlyShadows, ref TUIRectangle spRect, ref TUIRectangle chartRect)
        {
            var state = new SeatAssignment(FSv, FEcf, sp, utilityLayers, spRect, FLineCursor, clipping);

            if (Primitives7(aFEcf, state, shapeZ, onlyShadows, ref chartRect)) return;
            Primitives8(aFEcf, state, shapeZ, onlyShadows, ref chartRect);
        }

        /// <summary>
        /// Returns false for types not listed so the caller can fall through to Primitives8.
        /// Picture frames and the rectangle group leave chartTextRect unchanged, so their text uses
        /// the anchor rectangle. The other cases replace it with the rectangle their helper
        /// returns.
        /// </summary>
        private bool Primitives7(IEmbeddedObjects aFEcf, SeatAssignment state, int shapeZ, bool onlyShadows, ref TUIRectangle chartTextRect)
        {
            switch (state.PointerAddress)
            {
                case TShapeType.PictureFrame: state.Rotl32(aFEcf, shapeZ); break;
                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox: state.GetMembersImpl(); break;
                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess: chartTextRect = state.SetMargins(); break;
                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector: chartTextRect = state.ClearInternal(); break;
                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract: chartTextRect = state.FiltersTest(); break;
                case TShapeType.RightTriangle: chartTextRect = state.GetWindowText(); break;
                case TShapeType.Line:
                case TShapeType.StraightConnector1: chartTextRect = state.OnInlineSwitch(); break;
                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision: chartTextRect = state.CreateFromType(); break;
                case TShapeType.Parallelogram: chartTextRect = state.WithInterval(5400); break;
                case TShapeType.FlowChartInputOutput: chartTextRect = state.WithInterval(4320); break;
                case TShapeType.Trapezoid: chartTextRect = state.EvenHourDate(5400, false); break;
                case TShapeType.FlowChartManualOperation: chartTextRect = state.EvenHourDate(4320, false); break;
                case TShapeType.Octagon: chartTextRect = state.MediaBubbling3(); break;
                case TShapeType.Hexagon: chartTextRect = state.OperatorIs(5400); break;
                case TShapeType.FlowChartPreparation: chartTextRect = state.OperatorIs(4320); break;
                case TShapeType.Pentagon: chartTextRect = state.TraceException(); break;
                case TShapeType.Plus: chartTextRect = state.GetCurrentChar(); break;
                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk: chartTextRect = state.GenericEnum(); break;
                case TShapeType.Cube: chartTextRect = state.InitFromString(); break;
                case TShapeType.Bevel: chartTextRect = state.OutputXml(); break;
                case TShapeType.FoldedCorner: chartTextRect = state.TestPushAll(); break;
                case TShapeType.SmileyFace: chartTextRect = state.MatchDelegate(); break;
                case TShapeType.Donut: chartTextRect = state.TablesHeap(); break;
                case TShapeType.NoSmoking: chartTextRect = state.NewCommand(); break;
                case TShapeType.Heart: chartTextRect = state.Colours(); break;
                case TShapeType.LightningBolt: chartTextRect = state.UndoLast(); break;
                case TShapeType.Sun: chartTextRect = state.GetJson2(); break;
                case TShapeType.Moon: chartTextRect = state.HasImported(); break;
                case TShapeType.Arc: chartTextRect = state.ClusterCheckIn(); break;
                case TShapeType.BracketPair: chartTextRect = state.SetMargins(); break;
                case TShapeType.Plaque: chartTextRect = state.ConvertImport(); break;
                default: return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the remaining shapes. Host controls go to RenderCell, and any type not listed
        /// falls back to CreateAction, so a text rectangle is always assigned.
        /// </summary>
        private void Primitives8(IEmbeddedObjects aFEcf, SeatAssignment state, int shapeZ, bool onlyShadows, ref TUIRectangle chartTextRect)
        {
            switch (state.PointerAddress)
            {
                case TShapeType.WedgeRectCallout: chartTextRect = state.OneTimeCommand(false); break;
                case TShapeType.WedgeRRectCallout: chartTextRect = state.OneTimeCommand(true); break;
                case TShapeType.WedgeEllipseCallout: chartTextRect = state.ClearInternal(); break;
                case TShapeType.Arrow: chartTextRect = state.Repeat(false); break;
                case TShapeType.LeftArrow: chartTextRect = state.Repeat(true); break;
                case TShapeType.UpArrow: chartTextRect = state.FlipBit(true); break;
                case TShapeType.DownArrow: chartTextRect = state.FlipBit(false); break;
                case TShapeType.LeftRightArrow: chartTextRect = state.ChangeValue(); break;
                case TShapeType.UpDownArrow: chartTextRect = state.EmitOperation(); break;
                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout: chartTextRect = state.Defaults(); break;
                case TShapeType.NotchedRightArrow: chartTextRect = state.NormalizePath(); break;
                case TShapeType.StripedRightArrow: chartTextRect = state.MakeReference(); break;
                case TShapeType.HomePlate: chartTextRect = state.ExecuteView(); break;
                case TShapeType.Chevron: chartTextRect = state.TestOne(); break;
                case TShapeType.Seal4: chartTextRect = state.GetInt(1, 8000); break;
                case TShapeType.Seal8: chartTextRect = state.GetInt(2, 2800); break;
                case TShapeType.Seal16: chartTextRect = state.GetInt(4, 2800); break;
                case TShapeType.Seal24: chartTextRect = state.GetInt(6, 2800); break;
                case TShapeType.Seal32: chartTextRect = state.GetInt(8, 2800); break;
                case TShapeType.Star: chartTextRect = state.Optimize(); break;
                case TShapeType.IrregularSeal1: chartTextRect = state.ThreadCulture(); break;
                case TShapeType.IrregularSeal2: chartTextRect = state.OptionalQuery(); break;
                case TShapeType.FlowChartTerminator: chartTextRect = state.Forward2(); break;
                case TShapeType.FlowChartManualInput: chartTextRect = state.AddColumns(); break;
                case TShapeType.FlowChartPunchedCard: chartTextRect = state.CallReset(); break;
                case TShapeType.FlowChartSummingJunction: chartTextRect = state.PathFor(); break;
                case TShapeType.FlowChartOr: chartTextRect = state.Master(); break;
                case TShapeType.FlowChartCollate: chartTextRect = state.ContainsSingle(); break;
                case TShapeType.FlowChartSort: chartTextRect = state.ImportInto(); break;
                case TShapeType.FlowChartMerge: chartTextRect = state.Test2x1(); break;
                case TShapeType.FlowChartOnlineStorage: chartTextRect = state.IgnoreResponse(); break;
                case TShapeType.FlowChartDelay: chartTextRect = state.GetRawStats(); break;
                case TShapeType.FlowChartOffpageConnector: chartTextRect = state.CreateILAst(); break;
                case TShapeType.FlowChartDisplay: chartTextRect = state.AddOperator(); break;
                case TShapeType.FlowChartPredefinedProcess: chartTextRect = state.InlineInto(); break;
                case TShapeType.FlowChartInternalStorage: chartTextRect = state.PercentEncode(); break;
                case TShapeType.HostControl: chartTextRect = RenderCell(aFEcf, state, shapeZ, FFReached, onlyShadows); break;
                default: chartTextRect = state.CreateAction(); break;
            }
        }


        /// <summary>
        /// Chooses by the object type of the host control. Charts are drawn through DrawChart and
        /// return state.Slice. Checkboxes, option buttons, buttons and the value controls first
        /// call Rotl32, the same call picture frames use, and then their own helper. Group boxes
        /// skip Rotl32, and unknown types return state.Slice after Rotl32.
        /// </summary>
        private TUIRectangle RenderCell(IEmbeddedObjects aFEcf, SeatAssignment state, int shapeZ, EofReached eofReached, bool onlyShadows)
        {
            switch (state.GenDelimeters.ObjectType)
            {
                case TObjectType.Chart:
                    // The chart drawing needs the state viewed as an OrMatcher; the cast throws if
                    // the state is not one.
                    var h = new XshdReference((OrMatcher)state);
                    DrawChart(h, shapeZ, eofReached, onlyShadows);
                    return state.Slice;
                case TObjectType.CheckBox:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.TestUpload(shapeZ);

                case TObjectType.OptionButton:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.WriteFlood(shapeZ);

                case TObjectType.GroupBox:
                    return state.GetAccessors(shapeZ);

                case TObjectType.Button:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.TestGuid();

                case TObjectType.ComboBox:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.DocumentQuery(shapeZ, FFReached, FSkipAutoPrint, FPar);

                case TObjectType.ListBox:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.DeleteFolder(shapeZ, FFReached, FSkipAutoPrint, FPar);

                case TObjectType.Spinner:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.InDevelopment(shapeZ, FFReached, FSkipAutoPrint, FPar);

                case TObjectType.ScrollBar:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.AddFieldRVA(shapeZ, FFReached, FSkipAutoPrint, FPar);

                default:
                    state.Rotl32(aFEcf, shapeZ);
                    return state.Slice;
            }

        }
        /// <summary>
        /// Loads the chart for this object index and path, and returns without drawing when there
        /// is no chart or it has no series. Each chart object gets its index in ServerLock and goes
        /// into a new cursor, which DrawShapes draws with the chart itself as the embedded-object
        /// source. The single-cell range is only used by the cell-anchor branch of GetAnchorRect.
        /// </summary>
        public void DrawChart(XshdReference c, int shapeZ, EofReached aFReached, bool aOnlyShadows)
        {
            ExcelChart fChart = c.PutRequest.GetChart(shapeZ, c.GenDelimeters.ObjectPathAbsolute);
            if (fChart == null || fChart.SeriesCount == 0) return;

            // Runs before any of the chart's own objects are drawn.
            c.Truncate(fChart, aFReached);

            var Ac = new Cursor();

            for (int i = 1; i <= fChart.ObjectCount; i++)
            {
                var sp = fChart.GetObjectProperties(i, true);
                sp.ServerLock = i;
                Ac.PauseAll(sp);
            }

            // Recursion through DrawShapes means the chart's own shapes get the same shadow and
            // final passes as sheet shapes.
            if (Ac.Difference > 0) DrawShapes(fChart, Ac, new TXlsCellRange(1, 1, 1, 1), c.Slice, aOnlyShadows);
        }

        /// <summary>
        /// Draws the shape's text inside chartRect; it returns at once for null or empty text. The
        /// body runs between FSv.Failure and EndExecute in finally. Inside that, TestEndObject
        /// opens a text object that GetArgNames closes. The default margins are 91440/12700 = 7.2
        /// horizontally and 45720/12700 = 3.6 vertically.
        /// </summary>
        internal void AddDelegate(TShapeProperties sp, TUIRectangle chartRect)
        {
            if (sp.Text == null || sp.Text.Length == 0) return;
            FSv.Failure();
            try
            {
                double dxTextLeft = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
                double dxTextRight = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
                double dyTextTop = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
                double dyTextBottom = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;

                // Fit-to-shape replaces the margins with 0.02*72 = 1.44 on the left, 0.025*72 =
                // 1.8 at the top, and zero on the right and bottom.
                if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    dxTextLeft = 0.02 * 72;
                    dxTextRight = 0;
                    dyTextTop = 0.025 * 72;
                    dyTextBottom = 0;
                }

                // For a 100-wide rectangle with the default margins, the text width is 100 - 7.2 -
                // 7.2 = 85.6.
                TUIRectangle textRect = new TUIRectangle(chartRect.Left + dxTextLeft, chartRect.Top + dyTextTop, chartRect.Width - dxTextLeft - dxTextRight, chartRect.Height - dyTextTop - dyTextBottom);
                bool wordWrap = true;

                THFlxAlignment thType = THFlxAlignment.left;
                TVFlxAlignment tvType = TVFlxAlignment.top;
                PrincipalRoles tpType = PrincipalRoles.MaxFileAge;
                AcceptElement PvType = AcceptElement.RenderContext;
                // Bits 4 to 6 choose the vertical alignment. For TextFlags 0x24, (0x24 & 0x70) >>
                // 4 = 2 gives center; any value other than 2, 3 or 4 keeps top.
                switch ((sp.TextFlags & 0x70) >> 4)
                {
                    case 2: PvType = AcceptElement.OffCod; tvType = TVFlxAlignment.center; break;
                    case 3: PvType = AcceptElement.MethodLists; tvType = TVFlxAlignment.bottom; break;
                    case 4: PvType = AcceptElement.RenderContext; tvType = TVFlxAlignment.justify; break;
                }
                // Bits 1 to 3 choose the horizontal alignment. For 0x24, (0x24 & 0x0E) >> 1 = 2
                // gives center; any value other than 2, 3 or 4 keeps left.
                switch ((sp.TextFlags & 0x0E) >> 1)
                {
                    case 2: tpType = PrincipalRoles.CurrentSection; thType = THFlxAlignment.center; break;
                    case 3: tpType = PrincipalRoles.MouseDown; thType = THFlxAlignment.right; break;
                    case 4: tpType = PrincipalRoles.MaxFileAge; thType = THFlxAlignment.justify; break;
                }

                double rotate = 0;
                bool vertical = false;

                // The value 1 sets the vertical flag without an angle, 2 turns the text 90
                // degrees, 3 turns it -90, and any other value leaves it unrotated.
                switch (sp.TextRotation)
                {
                    case 1:
                        vertical = true;
                        break;
                    case 2:
                        rotate = 90;
                        break;
                    case 3:
                        rotate = -90;
                        break;
                }

                TUIColor color = Colors.Black;
                // Defaults used when there is no theme font: black Arial with Size20 = 200.
                var font = new TFlxFont(); font.Name = "Arial"; font.Size20 = 10 * 20;

                if (sp.ShapeThemeFont != null)
                {
                    var theme = FEcf.GetThemeNoClone();
                    var fScheme = theme.Elements.FontScheme;
                    TThemeFont tfont = null;

                    // None, and any scheme not listed, leave tfont null, so both the Arial default
                    // and the black color stay.
                    switch (sp.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None: tfont = null; break;
                        case TFontScheme.Minor: tfont = fScheme.MinorFont; break;
                        case TFontScheme.Major: tfont = fScheme.MajorFont; break;
                    }

                    if (tfont != null)
                    {
                        // Only the Latin typeface name and the color come from the theme; the size
                        // stays at the default.
                        font.Name = tfont.Latin.TypefaceName(FEcf);
                        color = sp.ShapeThemeFont.ThemeColor.ToColor(FEcf);
                    }
                }

                ParentMenuAuto hA = new ParentMenuAuto(TFlxFontStyles.None);
                FSv.TestEndObject(AnnotationSym.MutexName, null);

                // Tabs in the rich text are expanded first. textRect and chartRect are passed by
                // reference, so the layout call may change them, but they are not used afterwards
                // here.
                ConventionPack.PopBlock(FEcf, FSv, FFReached, FLineCursor, FSkipAutoPrint, FPar, -1, -1, ref textRect, ref chartRect, null, true, false, 0, wordWrap, false, thType, tvType, rotate, vertical, font, ref color, ref hA, ref tpType, PvType, 0, new CV_PMFR32_NVMA(AddMenuItem(sp.TextAsRichString(FEcf)), TFlxReadingOrder.Context), false, true, 0, null, false, false);

                FSv.GetArgNames();
            }
            finally
            {
                FSv.EndExecute();
            }
        }


        /// <summary>
        /// Replaces every tab with eight spaces, so "a\tb" becomes "a        b"; other characters
        /// and formatting runs are passed to Replace unchanged.
        /// </summary>
        internal static TRichString AddMenuItem(TRichString runs)
        {
            //Excel doesn't make very good work indenting text in textboxes. Here we emulate that a tab is 8 spaces. The actual tab size is not clear at all in the Excel help.
            return runs.Replace("\t", "        ");
        }


        /// <summary>
        /// Draws one shape into an image and returns null for comments, shapes without a nested
        /// anchor, sizes GetRenderAreas rejects, or when drawLine is false. The out values are
        /// still filled in when drawLine is false, so they can be read without drawing. Note that
        /// aFontSize is passed as GetRenderAreas' dpi, and aDpiY as its zoom and as the line
        /// cursor.
        /// </summary>
        public static TUIImage GetMaster(ExcelFile ownerEcf, double aFontSize, TUISmoothingMode aSm, bool useHinting, TUIInterpolationMode aIm, int aLineThrough, TShapeProperties osp, bool drawLine, TUIColor aDummySibling, double aDpiY, out TPointF topLeftOffset, out TUIRectangle out_doctJumpDestCells, out TUISize out_totalPrintSize)
        {
            TShapeProperties sp = osp;

            topLeftOffset = TPointF.Empty;
            out_doctJumpDestCells = TUIRectangle.Empty;
            out_totalPrintSize = TUISize.Empty;
            if (sp.ObjectType == TObjectType.Comment) return null;
            // A path ending in "\0" is replaced by its parent's path, so "\3\0" loads the
            // properties for "\3".
            if (sp.ObjectPathAbsolute.Length > 2 && sp.ObjectPathAbsolute.EndsWith(@"\0"))
            {
                sp = ownerEcf.GetObjectProperties(-1, sp.ObjectPathAbsolute.Substring(0, sp.ObjectPathAbsolute.Length - 2), true);
            }

            TClientAnchor aA = sp.NestedAnchor;
            if (aA == null) return null;

            double chartWidth, chartHeight;
            int pageWidth, pageHeight;
            double rectWidth, rectHeight;

            Cursor Ac = new Cursor();
            // The index stored here reaches DrawShapes as shapeZ, as DrawChart does for chart
            // objects.
            sp.ServerLock = aLineThrough;
            Ac.PauseAll(sp);
            double posLeft, posTop;
            TUIRectangle InnerRect;
            if (!GetRenderAreas(ownerEcf, aFontSize, aDpiY, sp, ref topLeftOffset, ref out_doctJumpDestCells, ref out_totalPrintSize, aA, out chartWidth, out chartHeight, out InnerRect, out pageWidth, out pageHeight, out posLeft, out posTop)) return null;

            // Returns only after the out sizes have been set.
            if (!drawLine) return null;
            using (var adap = AdapterBase.StylesheetData(aFontSize, aSm, useHinting, aIm, aDummySibling, pageWidth, pageHeight))
            {

                using (var FFReached = new EofReached())
                {
                    ScaleFactor aSv = adap.DeleteFromSEL();
                    // Paired with FormatDocument in the finally block below.
                    aSv.GetConverter();

                    try
                    {
                        FileInfoHelper p = new FileInfoHelper(new TUIRectangle(posLeft, posTop, chartWidth, chartHeight), aDpiY);
                        // The FileInfoHelper covers the shape's own area offset by posLeft and
                        // posTop, which maps the shape into the page that GetRenderAreas sized.
                        LeafArgList gb = new LeafArgList(ownerEcf, aSv, FFReached, aDpiY, THidePrintObjects.None, false, p);
                        // shadowsOnly is true, so the shape is drawn even if its Print flag is
                        // off; TXlsCellRange.FullRange keeps the visibility checks from excluding
                        // it.
                        gb.DrawShapes(ownerEcf, Ac, TXlsCellRange.FullRange(), InnerRect, true);
                    }
                    finally
                    {
                        aSv.FormatDocument();
                    }
                }

                // Read after the surface has been closed and the EofReached object disposed.
                return adap.PropertyTests();
            }
        }

        /// <summary>
        /// Computes the shape's size in points, the page size in pixels and where the shape sits
        /// inside the page. Nested shapes are scaled by the child-anchor factor from GetMatrix2.
        /// The zoomed box is swapped for rotation and widened by EarlyLiveness to cover rotation
        /// and shadows. The result is false on bad paths, negative sizes, or when width and height
        /// are both zero.
        /// </summary>
        private static bool GetRenderAreas(ExcelFile ownerEcf, double dpi, double zoom, TShapeProperties sp, ref TPointF topLeftOffset, ref TUIRectangle out_doctJumpDestCells, ref TUISize out_totalPrintSize, TClientAnchor aA, out double chartWidth, out double chartHeight, out TUIRectangle chartArea, out int pageWidth, out int pageHeight, out double pLeft, out double pTop)
        {
            chartArea = TUIRectangle.Empty;
            pageWidth = 0;
            pageHeight = 0;

            pLeft = 0;
            pTop = 0;

            double rotateAngle = 0;
            if (sp.ShapeOptions != null)
            {
                // Same angle rule as GetAnchorInfo1: the 16.16 Rotation value, negated when
                // exactly one flip is set.
                rotateAngle = sp.ShapeOptions.As1616(TShapeOption.Rotation,0);

                if (sp.FlipH ^ sp.FlipV)
                {
                    rotateAngle = -rotateAngle;
                }
            }

            chartWidth = 0;
            chartHeight = 0;

            TClientAnchor a = aA;

            var factor = new TUISize(1, 1);
            string path = sp.ObjectPathAbsolute;
            if (a.ChildAnchor != null || IsNestedChart(path))
            {
                // May replace the anchor with the top-level object's one; a failed walk makes the
                // whole call fail.
                if (!GetMatrix2(ownerEcf, path, ref a, ref factor)) return false;
            }

            a.CalcImageCoordsInPoints(ref chartHeight, ref chartWidth, ownerEcf);
            chartHeight = chartHeight * factor.Height;
            chartWidth = chartWidth * factor.Width;
            // A single zero dimension, as with a flat line, is accepted; only both zero is
            // rejected.
            if (chartWidth < 0 || chartHeight < 0) return false;
            if (chartWidth == 0 && chartHeight == 0) return false;

            out_doctJumpDestCells = new TUIRectangle(0, 0, chartWidth * zoom, chartHeight * zoom);
            bool bbRotated = RotateRectAngle(ref out_doctJumpDestCells, rotateAngle);

            chartArea = EarlyLiveness(out_doctJumpDestCells.Height, out_doctJumpDestCells.Width, sp, rotateAngle);

            // The extra pixel and the ceiling keep partial pixels; a width of 100 at dpi 96 gives
            // ceil(133.33) + 1 = 135.
            pageWidth = (int)Math.Ceiling(chartArea.Width * dpi / 72.0) + 1;
            pageHeight = (int)Math.Ceiling(chartArea.Height * dpi / 72.0) + 1;
            out_totalPrintSize = new TUISize(pageWidth, pageHeight);

            // Converts the rounded page back to points: 135 pixels at dpi 96 become 135 * 72 / 96
            // = 101.25.
            out_doctJumpDestCells = new TUIRectangle(chartArea.Left, chartArea.Top, (double)pageWidth * 72 / dpi, (double)pageHeight * 72 / dpi);

            // The offsets move the bounding box's origin back to zero. If shadows reach to X = -3,
            // pLeft is 3. When the box is swapped, the offset also corrects by half the
            // height-width difference, so height 40 and width 100 adds -30.
            pLeft = bbRotated ? (chartHeight - chartWidth) / 2 - chartArea.X : -chartArea.X;
            pTop = bbRotated ? -(chartHeight - chartWidth) / 2 - chartArea.Y : -chartArea.Y;

            // Subtracting the offset shifts the image's top-left corner left or up when the
            // drawing area reaches past the shape's own anchor corner.
            topLeftOffset = new TPointF((a.Dx1Points(ownerEcf) - pLeft), a.Dy1Points(ownerEcf) - pTop);
            return true;
        }

        /// <summary>
        /// True when a backslash appears after the first character: "\3" gives false, "\3\1" gives
        /// true, and null or empty gives false.
        /// </summary>
        private static bool IsNestedChart(string path)
        {
            if (String.IsNullOrEmpty(path)) return false;
            return path.Substring(1).Contains(@"\");
        }




        /// <summary>
        /// Walks a path of the form "\i\j\k". The first number is a top-level object index whose
        /// NestedAnchor becomes the anchor. Each later number is a 0-based child index that gets
        /// one more child-anchor span (Dx2-Dx1, Dy2-Dy1) multiplied into the factor. For "\5\0\2",
        /// the walk goes from object 5 to its child 1 and then to that child's child 3. It returns
        /// false on unparsable or out-of-range numbers, missing child anchors or a negative factor.
        /// </summary>
        private static bool GetMatrix2(ExcelFile ecf, string path, ref TClientAnchor anchor, ref TUISize factor)
        {
            string s = path;
            if (!s.StartsWith("\\")) return false;

            s = s.Substring(1);
            int backS = s.IndexOf(@"\");

            if (backS < 0) backS = s.Length;
            // An empty first segment, as in a path starting with two backslashes, makes the walk
            // fail.
            if (backS <= 0) return false;

            s = s.Substring(0, backS);

            int i;
            if (!Int32.TryParse(s, out i)) return false;

            TShapeProperties sc = ecf.GetObjectProperties(i, true);
            anchor = sc.NestedAnchor;
            // From here on backS indexes the full path: the position in the trimmed string plus
            // one points at the backslash after the first number.
            backS++;
            while (backS + 1 < path.Length)
            {
                int nextBackS = path.IndexOf(@"\", backS + 1);
                if (nextBackS < 0) nextBackS = path.Length;
                int j;
                if (!Int32.TryParse(path.Substring(backS + 1, nextBackS - backS - 1), out j)) return false;

                if (j < 0 || j >= sc.ChildrenCount) return false;

                sc = sc.Children(j + 1);

                if (sc.NestedAnchor == null || sc.NestedAnchor.ChildAnchor == null) return false;

                TChildAnchor ch = sc.NestedAnchor.ChildAnchor;
                factor.Width *= (ch.Dx2 - ch.Dx1);
                if (factor.Width < 0) return false;
                factor.Height *= (ch.Dy2 - ch.Dy1);
                if (factor.Height < 0) return false;

                backS = nextBackS;
            }

            return true;
        }

        /// <summary>
        /// Starts from a rectangle of the given size at the origin and returns its bounds after
        /// rotation, with any shadows included.
        /// </summary>
        private static TUIRectangle EarlyLiveness(double ChartRectHeight, double ChartRectWidth, TShapeProperties sp, double rotateAngle)
        {
            TUIRectangle InnerRect = new TUIRectangle(0, 0, ChartRectWidth, ChartRectHeight);
            TUIRectangle tr = InnerRect;
            GetShadowMapping(sp, InnerRect, ref tr, rotateAngle);
            return tr;
        }

        /// <summary>
        /// First takes the rotated bounds of tr itself. If option index 1 of fshadowObscured is
        /// set, each of the one or two shadows is offset at zoom 1, made positive, rotated and
        /// added to the union. For 100x40 with no rotation and the default offset of 2,2, the
        /// result runs from (0,0) to (102,42).
        /// </summary>
        private static void GetShadowMapping(TShapeProperties sp, TUIRectangle aInnerRect, ref TUIRectangle tr, double rotateAngle)
        {

            DrawUnion(sp, tr, ref tr, rotateAngle);
            if (sp.ShapeOptions != null && sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int shcount = 1;
                NullConstant shadowType = NullConstant.MarkMap;
                if (sp.ShapeOptions != null)
                {
                    shadowType = (NullConstant)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                }

                if (shadowType == NullConstant.StateBlocked || shadowType == NullConstant.Destination)
                {
                    shcount = 2;
                }

                for (int i = 0; i < shcount; i++)
                {
                    TUIRectangle sh = aInnerRect;
                    // Shadows are measured at zoom 1, and indexes 1 and 2 are passed here.
                    PreRotateText1(1, sp, ref sh, i + 1);
                    sh.MakePositive();

                    DrawUnion(sp, sh, ref sh, rotateAngle);
                    tr = TUIRectangle.Union(sh, tr);
                }
            }
        }


        /// <summary>
        /// Writes only the X coordinate of origin, rotated about toRot with cosine m11 and sine
        /// m21; PostBase1 supplies the matching Y.
        /// </summary>
        private static void ApplyWorld(ref TPointF toRot, double m21, double m11, ref TPointF origin)
        {
            origin.X = toRot.X + (origin.X - toRot.X) * m11 - (toRot.Y - origin.Y) * m21;
        }

        /// <summary>
        /// Writes only the Y coordinate of origin, using the same rotation as ApplyWorld.
        /// </summary>
        private static void PostBase1(ref TPointF toRot, double m21, double m11, ref TPointF origin)
        {
            origin.Y = toRot.Y - ((origin.X - toRot.X) * m21 + (toRot.Y - origin.Y) * m11);
        }

        /// <summary>
        /// Replaces aRect with the bounding box of its rotation about aOrigRect's centre; zero
        /// angle leaves it as is. The X extremes come from one diagonal pair of corners and the Y
        /// extremes from the other, and the pairs swap by quadrant. For 100x40 at the origin and
        /// rotation 90 (angle 270), swap is true, X spans 30..70 and Y spans -30..70.
        /// </summary>
        private static void DrawUnion(TShapeProperties sp, TUIRectangle aOrigRect, ref TUIRectangle aRect, double rotateAngle)
        {
            if (rotateAngle == 0) return;

            double angle = -rotateAngle;
            while (angle < 0.0) angle += 360;
            angle %= 360;

            // Swap is true for angles in 90..180 and from 270 upward, where the extreme corners
            // change diagonal.
            bool swap = !(angle < 90 || angle > 180 && angle < 270);
            TPointF TopRight = new TPointF(aRect.Right, aRect.Bottom);
            TPointF BottomLeft = new TPointF(aRect.Left, aRect.Top);
            TPointF TopRight2 = new TPointF(aRect.Right, aRect.Top);
            TPointF BottomLeft2 = new TPointF(aRect.Left, aRect.Bottom);

            if (swap)
            {
                var swapV = TopRight; TopRight = TopRight2; TopRight2 = swapV;
                swapV = BottomLeft; BottomLeft = BottomLeft2; BottomLeft2 = swapV;
            }

            TPointF center = new TPointF(((aOrigRect.Left + aOrigRect.Right) / 2.0), ((aOrigRect.Top + aOrigRect.Bottom) / 2.0));

            double angR = angle * Math.PI / 180;
            double m11 = Math.Cos(angR);
            double m21 = Math.Sin(angR);

            ApplyWorld(ref center, m21, m11, ref TopRight);
            ApplyWorld(ref center, m21, m11, ref BottomLeft);
            PostBase1(ref center, m21, m11, ref TopRight2);
            PostBase1(ref center, m21, m11, ref BottomLeft2);

            aRect = TUIRectangle.FromLTRB(Math.Min(TopRight.X, BottomLeft.X), Math.Min(TopRight2.Y, BottomLeft2.Y),
            Math.Max(TopRight.X, BottomLeft.X), Math.Max(TopRight2.Y, BottomLeft2.Y));
        }


        /// <summary>
        /// Writes one shape as SVG, either to aOutStream or to an internal StringBuilder, and
        /// returns the text only in the second case. It returns null for comments, shapes without
        /// an anchor, or sizes GetRenderAreas rejects. The page is computed with a fixed dpi of 90
        /// and aDpiY as zoom, and the shape is drawn with shadowsOnly set so non-printing shapes
        /// appear.
        /// </summary>
        internal static string UpdateSize(Stream aOutStream, ExcelFile ownerEcf, int aLineThrough, TShapeProperties osp, TUIColor aDummySibling, double aDpiY, TSVGExportType aEtype, string aId, string aAt, string aRv, IEnumerable<TSVGAttribute> aCustomAttributes, Encoding aEncoding, out TPointF topLeftOffset, out TUIRectangle out_doctJumpDestCells)
        {
            TShapeProperties sp = osp;

            topLeftOffset = TPointF.Empty;
            out_doctJumpDestCells = TUIRectangle.Empty;
            TUISize out_totalPrintSize = TUISize.Empty;
            if (sp.ObjectType == TObjectType.Comment) return null;

            TClientAnchor aA = sp.NestedAnchor;
            if (aA == null) return null;

            double chartWidth;
            double chartHeight;
            int pageWidth;
            int pageHeight;
            TUIRectangle innerRect;
            double pLeft;
            double pTop;

            Cursor Ac = new Cursor();
            sp.ServerLock = aLineThrough;
            Ac.PauseAll(sp);
            if (!GetRenderAreas(ownerEcf, 90, aDpiY, sp, ref topLeftOffset, ref out_doctJumpDestCells, ref out_totalPrintSize, aA, out chartWidth, out chartHeight, out innerRect, out pageWidth, out pageHeight, out pLeft, out pTop)) return null;

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();

            if (aEncoding != null) settings.Encoding = aEncoding;
            // For Full export the declaration is written by hand below, with the encoding name and
            // standalone attribute.
            settings.OmitXmlDeclaration = aEtype != TSVGExportType.Full;

            XmlWriter writer = aOutStream == null ? XmlWriter.Create(sb, settings) : XmlWriter.Create(aOutStream, settings);

            try
            {
                using (var FFReached = new EofReached())
                {
                    if (aEtype == TSVGExportType.Full)
                    {
                        // WebName gives the standard charset name of the chosen encoding; without
                        // one, utf-8 is written.
                        string enc = aEncoding == null ? "utf-8" : aEncoding.WebName;
                        writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + enc + "\" standalone = \"no\"");
                    }
                    TimeReporter aSv = new TimeReporter(writer, aId, false);
                    // The SVG size is the unzoomed shape size in points, while the drawing area
                    // from GetRenderAreas includes rotation and shadow extents.
                    aSv.DateHeader(aAt, aRv, new TUISize(chartWidth, chartHeight), aCustomAttributes);

                    aSv.GetConverter();
                    try
                    {
                        FileInfoHelper p = new FileInfoHelper(new TUIRectangle(pLeft, pTop, chartWidth, chartHeight), aDpiY);
                        LeafArgList gb = new LeafArgList(ownerEcf, aSv, FFReached, aDpiY, THidePrintObjects.None, false, p);
                        gb.DrawShapes(ownerEcf, Ac, TXlsCellRange.FullRange(), innerRect, true);
                    }
                    finally
                    {
                        // Paired with GetConverter above; it runs even if drawing throws, before
                        // ToRequestValue completes the document.
                        aSv.FormatDocument();
                    }
                    aSv.ToRequestValue();
                    writer.WriteEndDocument();
                }
            }
            finally
            {
                // Closing flushes the writer, so the StringBuilder read below holds the full text.
                writer.Close();
            }

            return sb.ToString();
        }
    }
}
