/*
 * Lays out and draws a workbook's drawing objects (shapes, pictures, form controls, charts and
 * shape text) on a GroupBy canvas, and can also export one shape by itself as an image or as SVG.
 * AdjustBy filters a shape list and sends each shape through DrawShape in several passes, told
 * apart by the SettingsModel header and its Yellow index: an Exclude-clipping pass, one or two
 * passes offset by the shadow options, and a main pass that also draws hyperlinks and text.
 * DrawShape finds the shape rectangle, rotates the canvas about its centre, picks the TextTool
 * geometry call by shape type, recurses into group children and lays out text in DrawShadow.
 * TestInstances and GetStackValue size the output with CalcImageBounds, then build a fresh
 * AliasManager over an image or XML canvas and call AdjustBy. Canvas calls come in matched pairs,
 * most kept balanced by try/finally: ApplyRotation with SetWithBuffer, TestInt64Shell with
 * IsClosureType, AddTagSet with ReadFor, GetJobKeys with BitwiseOr.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the context for one drawing run; every field is set once in the constructor and read
    /// by the instance methods. Static helpers handle geometry and export.
    /// </summary>
    internal class AliasManager
    {
        /// <summary>
        /// Source of theme fonts and rich text in DrawShadow, and passed on to every drawer the
        /// renderer creates.
        /// </summary>
        private ExcelFile Workbook;
        /// <summary>
        /// Target of all drawing and state calls. Several of its calls must be paired, so an
        /// exception between a pair must still reach the closing call.
        /// </summary>
        private GroupBy Canvas;
        /// <summary>
        /// Passed through to host-control drawing, chart setup and text layout. The static export
        /// methods create one in a using block.
        /// </summary>
        private EventTable RenderOptions;
        /// <summary>
        /// Multiplies shadow offsets in ClearExpired and is passed to every drawer and to text
        /// layout.
        /// </summary>
        private double Scale;
        /// <summary>
        /// Flags checked before drawing: the Images flag turns off all of AdjustBy, and the
        /// Hyperlynks flag turns off link areas in the main pass.
        /// </summary>
        private THidePrintObjects HiddenObjects;
        private bool RenderFlag;
        /// <summary>
        /// Maps cell ranges to canvas rectangles through GenProto for shapes anchored to cells, and
        /// is handed to control drawers and text layout.
        /// </summary>
        private CtorReader Coords;
        internal const double ZoneNumeric = 5;
        /// <summary>
        /// Stores the arguments without checking them. The static export methods pass
        /// THidePrintObjects.None and false for the flag.
        /// </summary>
        internal AliasManager(ExcelFile aWorkbook, GroupBy aCanvas, EventTable aRenderOptions, double aScale, THidePrintObjects aHiddenObjects, bool aRenderFlag, CtorReader aCoords)
        {
            this.Workbook = aWorkbook;
            this.Canvas = aCanvas;
            this.RenderOptions = aRenderOptions;
            this.Scale = aScale;
            this.HiddenObjects = aHiddenObjects;
            this.RenderFlag = aRenderFlag;
            this.Coords = aCoords;
        }

        /// <summary>
        /// Normalizes rotation into [0, 360) and, for angles in [45, 135) or [225, 315), swaps
        /// width and height about the same centre. It returns whether it swapped. Example: X=0,
        /// Y=0, W=100, H=40 at -90 becomes 270, so the centre is (50, 20) and the result is X=30,
        /// Y=-30, W=40, H=100.
        /// </summary>
        private static bool SwapForRotation(ref TUIRectangle rect, double rotation)
        {
            // Adds whole turns until the value is non-negative, because % keeps the sign of a
            // negative operand and would leave a negative angle.
            for (; rotation < 0; rotation += 360)
            {

            }
            rotation %= 360;

            // Near a quarter or three-quarter turn, the rotated shape fills its box more like the
            // transposed rectangle. The later rotation is then applied to that transposed box.
            if (rotation >= 45 && rotation < 135 || rotation >= 225 && rotation < 315)
            {
                double centerX = rect.X + rect.Width / 2;
                double centerY = rect.Y + rect.Height / 2;
                double halfWidth = rect.Width / 2;
                double halfHeight = rect.Height / 2;
                rect.X = centerX - halfHeight;
                rect.Y = centerY - halfWidth;
                double width = rect.Width;
                rect.Width = rect.Height;
                rect.Height = width;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calculates the position of an object in pixels, relative to the rectangle. Returns false if rectangle is not visible.
        /// </summary>
        private bool CalcObjectRect(TClientAnchor anchor, TXlsCellRange range, TUIRectangle bounds, double rotation, out TUIRectangle objectRect)
        {
            // Left empty when the early returns report false.
            objectRect = TUIRectangle.Empty;
            TClientAnchor lsttAnchor = anchor;
            // Chart-coordinate anchors ignore the cell range. Each edge maps 0..4000 onto the
            // bounds shrunk by 5 on every side. Example: bounds Left=0, Width=410, Col1=2000 gives
            // 5 + 400 * 2000 / 4000 = 205.
            if (lsttAnchor.ChartCoords)
            {
                objectRect = TUIRectangle.FromLTRB(bounds.Left + 5 + (bounds.Width - 2 * 5) * (lsttAnchor.Col1) / 4000.0,
                    bounds.Top + 5 + (bounds.Height - 2 * 5) * (lsttAnchor.Row1) / 4000.0,
                    bounds.Left + 5 + (bounds.Width - 2 * 5) * (lsttAnchor.Col2) / 4000.0,
                    bounds.Top + 5 + (bounds.Height - 2 * 5) * (lsttAnchor.Row2) / 4000.0);
            }
            else
            {
                // An anchor that begins after the range or ends before it cannot touch the
                // rectangle, so it is reported as not visible before any coordinates are computed.
                if (lsttAnchor.Col1 > range.Right || lsttAnchor.Row1 > range.Bottom) return false;
                if (lsttAnchor.Col2 < range.Left || lsttAnchor.Row2 < range.Top) return false;

                objectRect = Coords.GenProto(range, bounds, lsttAnchor);
            }
            // CalcChildRect runs on both branches, so a child anchor is resolved inside the frame
            // just computed. The rotation swap is then applied to the final box.
            objectRect = anchor.CalcChildRect(objectRect);
            SwapForRotation(ref objectRect, rotation);
            return true;
        }

        /// <summary>
        /// Draws every printable, visible, non-comment shape in the list in index order. printAll
        /// overrides each shape's Print flag. The shape's RepeatInterval is passed on as its object
        /// index.
        /// </summary>
        public void AdjustBy(IEmbeddedObjects objects, MemberKind shapes, TXlsCellRange range, TUIRectangle bounds, bool printAll)
        {
            // Hiding images suppresses every drawing object here, charts and controls included,
            // not only pictures.
            if ((HiddenObjects & THidePrintObjects.Images) != 0) return;

            for (int i = 0; i < shapes.RequiredArity; i++)
            {
                TShapeProperties shp = shapes[i];

                // RepeatInterval carries the object index that the callers in this class store on
                // each shape before adding it to the list.
                int prevCount = shp.RepeatInterval;
                if (shp.Print || printAll)
                {
                    if (shp.Visible)
                    {
                        if (shp.ObjectType != TObjectType.Comment)
                        {
                            // Opens a tag for the object with its alternate text. The ReadFor
                            // after the main pass closes it.
                            Canvas.AddTagSet(GetTagKind(shp.ObjectType), shp.GetAlternateText());

                            // lsttClipped becomes true only when DrawShape starts clipping in the
                            // Exclude pass, so the finally block knows it has to call
                            // IsClosureType. The other flag is shared by the later passes, which
                            // start no clipping.
                            bool lsttClipped = false;
                            bool lsttClipShadowOnly = false;
                            try
                            {
                                // First pass uses the TheUrl header with Exclude clipping. In
                                // DrawShape it draws a shape body only when the shape has the
                                // obscured-shadow option.
                                SettingsModel settings = new SettingsModel(TimeReporter.TheUrl, 1);
                                DrawShape(objects, prevCount, shp, range, bounds, settings, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref lsttClipped, printAll, false);

                                // The passes with the AsyncAwait header draw the offset copies.
                                // Yellow picks which offset ClearExpired applies.
                                settings.HostHeader = TimeReporter.AsyncAwait;
                                THtmlEngine shadowType = THtmlEngine.Request;
                                // Without shape options the shadow type stays Request, so only the
                                // single Yellow=1 pass runs.
                                if (shp.ShapeOptions != null) shadowType = (THtmlEngine)shp.ShapeOptions.AsLong(TShapeOption.shadowType, (int)THtmlEngine.Request);
                                // These two shadow types get a second copy, drawn first with
                                // Yellow=2, so the Yellow=1 copy is drawn over it.
                                if (shadowType == THtmlEngine.SearchInfo || shadowType == THtmlEngine.UnquotedString)
                                {
                                    settings.Yellow = 2;
                                    DrawShape(objects, prevCount, shp, range, bounds, settings, TClippingStyle.None, TUIRectangle.Empty, false, ref lsttClipShadowOnly, printAll, false);
                                }
                                settings.Yellow = 1;
                                DrawShape(objects, prevCount, shp, range, bounds, settings, TClippingStyle.None, TUIRectangle.Empty, false, ref lsttClipShadowOnly, printAll, false);
                            }
                            finally
                            {
                                // Runs even if a pass throws, so clipping begun by TestInt64Shell
                                // in DrawShape is always paired with IsClosureType.
                                if (lsttClipped) Canvas.IsClosureType();
                            }
                            bool drawHyperlinks = (HiddenObjects & THidePrintObjects.Hyperlynks) == 0;
                            // Main pass with the Converted header. Only this pass draws hyperlinks
                            // and text, and GetShapeRect runs here for every shape.
                            DrawShape(objects, prevCount, shp, range, bounds, new SettingsModel(TimeReporter.Converted, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref lsttClipShadowOnly, printAll, drawHyperlinks);
                            // Closes the tag opened by AddTagSet above. It sits outside a finally,
                            // so an exception in the main pass skips it.
                            Canvas.ReadFor();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Charts get the ValidateServer tag kind. Every other object type gets Lpart.
        /// </summary>
        private LevelsDialog GetTagKind(TObjectType objectType)
        {
            switch (objectType)
            {
                case TObjectType.Chart:
                    return LevelsDialog.ValidateServer;
                default:
                    return LevelsDialog.Lpart;
            }
        }
        /// <summary>
        /// Works out the rectangle, rotation and visibility of a shape. rotate is true only for a
        /// visible shape with a non-zero angle, which tells the caller to rotate the canvas.
        /// </summary>
        private void GetShapeRect(TXlsCellRange range, TUIRectangle bounds, TShapeProperties shape, TUIRectangle parentRect, bool inGroup, out TUIRectangle shapeRect, out double rotation, out bool visible, out bool rotate)
        {
            rotate = false;
            shapeRect = default(TUIRectangle);
            rotation = 0;
            if (shape.ShapeOptions != null)
            {
                rotation = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                // A single flip mirrors the shape, so the angle runs the other way. Flipping both
                // axes keeps the sign.
                if ((shape.FlipH ^ shape.FlipV)) rotation = -rotation;
            }
            visible = false;

            // A shape with no anchor is reported as not visible and is not drawn, though its
            // children may still be.
            if (shape.Anchor != null)
            {
                // Inside a group the shape is always visible. Its child anchor is resolved against
                // the group frame in parentRect instead of against the cell range.
                if (inGroup)
                {
                    visible = true;
                    shapeRect = parentRect;
                    shapeRect = shape.Anchor.CalcChildRect(shapeRect);
                    SwapForRotation(ref shapeRect, rotation);
                }
                else
                {
                    visible = CalcObjectRect(shape.Anchor, range, bounds, rotation, out shapeRect);
                }
            }
            // Depends on visible being computed first, so hidden shapes never rotate the canvas.
            if (rotation != 0 && visible) rotate = true;
        }

        /// <summary>
        /// Rotates the canvas by -rotation about the centre of rect after FindIdProperty. Each
        /// caller undoes it with SetWithBuffer in a finally block.
        /// </summary>
        private void ApplyRotation(TUIRectangle rect, double rotation)
        {
            Canvas.FindIdProperty();
            Canvas.UpdateReserved((rect.Left + rect.Right) / 2.0, (rect.Top + rect.Bottom) / 2.0, -rotation);
        }

        /// <summary>
        /// Passes each corner of rect through canvas.GetLastError and returns the axis-aligned box
        /// around the four results. A link area on a rotated shape still covers the whole shape.
        /// </summary>
        private static TUIRectangle TransformedBounds(TUIRectangle rect, GroupBy canvas)
        {
            TPointF pLeftTop = canvas.GetLastError(new TPointF(rect.Left, rect.Top));
            TPointF poRightTop = canvas.GetLastError(new TPointF(rect.Right, rect.Top));
            TPointF pLeftBottom = canvas.GetLastError(new TPointF(rect.Left, rect.Bottom));
            TPointF pRightBottom = canvas.GetLastError(new TPointF(rect.Right, rect.Bottom));

            // Taking min and max over all four corners works for any angle, because rotation can
            // bring any corner to any side.
            double left = Math.Min(Math.Min(Math.Min(pLeftTop.X, poRightTop.X), pLeftBottom.X), pRightBottom.X);
            double right = Math.Max(Math.Max(Math.Max(pLeftTop.X, poRightTop.X), pLeftBottom.X), pRightBottom.X);

            double top = Math.Min(Math.Min(Math.Min(pLeftTop.Y, poRightTop.Y), pLeftBottom.Y), pRightBottom.Y);
            double bottom = Math.Max(Math.Max(Math.Max(pLeftTop.Y, poRightTop.Y), pLeftBottom.Y), pRightBottom.Y);
            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Moves rect by the shape's shadow offsets, which are read in EMUs (12700 per point) and
        /// scaled. The 25400 default is 2 points, so with scale 1.5 the rectangle moves 3 units
        /// right and down. Shape options must not be null.
        /// </summary>
        internal static void ClearExpired(double scale, TShapeProperties shape, ref TUIRectangle rect, int shadowIndex)
        {
            THtmlEngine shadowT = (THtmlEngine)shape.ShapeOptions.AsLong(TShapeOption.shadowType, (int)THtmlEngine.Request);
            int offSetX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400);
            int offSetY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400);

            // For the second copy of a double shadow, the second offsets are used, defaulting to
            // the first offsets negated. With the defaults the second copy moves 2 points up and
            // left.
            if (shadowIndex == 2)
            {
                if (shadowT == THtmlEngine.SearchInfo || shadowT == THtmlEngine.UnquotedString)
                {
                    offSetX = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offSetX);
                    offSetY = (int)shape.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offSetY);
                }
            }

            // This shadow type also scales the copy. Unless an origin option is exactly -0.5, the
            // position moves by the size the scaling removes, so the copy shrinks toward its far
            // edge. Example: width 100 and scale 0.8 move it 20 right before the width becomes 80.
            if (shadowT == THtmlEngine.ParamPtr)
            {
                double shadowScaleXToX = shape.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double shadowScaleYToY = shape.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);
                double dx = offSetX / 12700.0 * scale;
                double dy = offSetY / 12700.0 * scale;
                if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0) != -0.5)
                {
                    dx += rect.Width * (1 - shadowScaleXToX);
                }
                if (shape.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0) != -0.5)
                {
                    dy += rect.Height * (1 - shadowScaleYToY);
                }
                rect.X += dx;
                rect.Y += dy;
                rect.Width *= shadowScaleXToX;
                rect.Height *= shadowScaleYToY;
            }
            else
            {
                // Every other shadow type is a plain translation with no resizing.
                rect.X += offSetX / 12700.0 * scale;
                rect.Y += offSetY / 12700.0 * scale;
            }
        }

        /// <summary>
        /// Draws one shape, and recursively its group children, for the pass described by settings.
        /// clipped is shared with AdjustBy so clipping starts at most once per top-level shape.
        /// lsttClipped holds visibility and lsttApplyShadow holds whether to rotate.
        /// </summary>
        private void DrawShape(IEmbeddedObjects objects, int objectIndex, TShapeProperties shape, TXlsCellRange range, TUIRectangle bounds, SettingsModel settings, TClippingStyle clipping, TUIRectangle parentRect, bool inGroup, ref bool clipped, bool printAll, bool drawHyperlinks)
        {
            TUIRectangle lsttObjectRect = new TUIRectangle(0, 0, 0, 0);
            TUIRectangle lsttOriginalObjectRect;
            bool lsttClipped = false;
            double lsttTextRotation = 0;
            bool lsttApplyShadow = false;
            bool lsttClipShadowOnly = true;

            // Outside the main pass, the rectangle is only computed when the option read with
            // AsBool argument 1 is set. Otherwise the shape stays not visible and only its
            // children can draw.
            if (settings.HostHeader == TimeReporter.Converted || shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                GetShapeRect(range, bounds, shape, parentRect, inGroup, out lsttObjectRect, out lsttTextRotation, out lsttClipped, out lsttApplyShadow);
            }
            // Non-main passes only: shift the rectangle by the shadow offset unless this is the
            // Exclude pass, which works on the unshifted shape.
            if (lsttClipped && settings.HostHeader != TimeReporter.Converted)
            {
                if (clipping == TClippingStyle.None)
                {
                    ClearExpired(Scale, shape, ref lsttObjectRect, settings.Yellow);
                }
                // With an obscured shadow the header is switched to TheUrl and lsttClipShadowOnly
                // stays true, so the body draws in every non-main pass, including the Exclude
                // pass.
                if (shape.ShapeOptions != null && HasObscuredShadow(shape))
                {
                    settings.HostHeader = TimeReporter.TheUrl;
                }
                else
                {
                    // Without an obscured shadow the body draws only in the passes with no
                    // clipping, so the Exclude pass skips it.
                    lsttClipShadowOnly = clipping == TClippingStyle.None;
                }
            }

            // Rotation is applied before drawing and undone in the outer finally, so the body,
            // children and rotated text share one transformed frame.
            if (lsttApplyShadow) ApplyRotation(lsttObjectRect, lsttTextRotation);

            // Kept as the text rectangle when the geometry call does not return a narrower one.
            lsttOriginalObjectRect = lsttObjectRect;

            try
            {
                if (lsttClipped && lsttClipShadowOnly)
                {
                    // Starts clipping the first time any shape or child draws under a clipping
                    // style other than None. The flag goes back to AdjustBy, which calls
                    // IsClosureType.
                    if (!clipped && clipping != TClippingStyle.None)
                    {
                        clipped = true;
                        Canvas.TestInt64Shell();
                    }
                    // Shapes in this type range get the extra StringUtils call. They then also go
                    // through the geometry branches below.
                    if (shape.ShapeType >= TShapeType.TextPlainText && shape.ShapeType <= TShapeType.TextCanDown)
                    {
                        new StringUtils(Canvas, Workbook, shape, settings, lsttObjectRect, Scale, clipping).RotateImage180();
                    }
                    // Shapes with IsTableEntity set, other than picture frames and host controls,
                    // are drawn by MockVimBuffer, which returns the text rectangle. All others go
                    // through the TextTool type switch.
                    if (shape.ShapeType != TShapeType.PictureFrame && shape.ShapeType != TShapeType.HostControl && shape.IsTableEntity != null)
                    {
                        lsttOriginalObjectRect = new MockVimBuffer(Canvas, Workbook, shape, settings, lsttObjectRect, Scale, clipping).FormatObject();
                    }
                    else
                    {
                        DrawGeometry(objects, objectIndex, shape, settings, clipping, printAll, ref lsttObjectRect, ref lsttOriginalObjectRect);
                    }
                    // Links are placed only in the main pass. The rectangle is mapped through the
                    // current canvas transform, so rotated shapes get a box that covers them.
                    if (drawHyperlinks && settings.HostHeader == TimeReporter.Converted && shape.ShapeOptions != null)
                    {
                        THyperLink link = (THyperLink)shape.ShapeOptions.AsHyperLink(TShapeOption.pihlShape, null);
                        if (link != null)
                        {
                            TUIRectangle linkRect = TransformedBounds(lsttObjectRect, Canvas);
                            // Links within the current workbook and links with empty text are
                            // skipped.
                            if (link.LinkType != THyperLinkType.CurrentWorkbook && link.Text != null && link.Text.Length > 0)
                                Canvas.GetPrevNode(linkRect.X, linkRect.Y, linkRect.Width, linkRect.Height, link.Text, link.Hint);
                        }
                    }
                }
                // Children are drawn even when the parent is not visible in this pass, using the
                // same settings and clipping flag.
                if (shape.ChildrenCount > 0)
                {
                    TUIRectangle lsttChildReduceCoord;
                    bool lsttObsChildClip = false;
                    double lsttObsChildClipRotation = 0;
                    bool lsttApplyShadow2 = false;
                    try
                    {
                        //First shape is group size.
                        if (shape.ChildrenCount > 1 && shape.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            // Child 1 sets the group frame when it is NotPrimitive. Its rectangle
                            // is computed in the enclosing frame and becomes parentRect for
                            // children 2 onward. Child 1 is never drawn itself, and children are
                            // numbered from 1.
                            GetShapeRect(range, bounds, shape.Children(1), parentRect, inGroup, out lsttChildReduceCoord, out lsttObsChildClipRotation, out lsttObsChildClip, out lsttApplyShadow2);
                            if (lsttApplyShadow2) ApplyRotation(lsttChildReduceCoord, lsttObsChildClipRotation);
                            parentRect = lsttChildReduceCoord;
                            inGroup = true;
                        }
                        // Starts at 2 whether or not child 1 set a frame. Without one, the
                        // children keep the caller's frame and inGroup value.
                        for (int i = 2; i <= shape.ChildrenCount; i++)
                        {
                            TShapeProperties lsts = shape.Children(i);
                            DrawShape(objects, objectIndex, lsts, range, bounds, settings, clipping, parentRect, inGroup, ref clipped, printAll, drawHyperlinks);
                        }
                    }
                    finally
                    {
                        // Undoes the group rotation before the shape's own text is drawn.
                        if (lsttApplyShadow2) Canvas.SetWithBuffer();
                    }
                }
                // When text rotates with the shape, it is laid out before the outer finally undoes
                // the rotation. Otherwise it is drawn after that finally, upright in the unrotated
                // rectangle.
                if (lsttClipped && settings.HostHeader == TimeReporter.Converted && shape.RotateTextWithShape)
                {
                    DrawShadow(shape, lsttOriginalObjectRect);
                }
            }
            finally
            {
                if (lsttApplyShadow) Canvas.SetWithBuffer();
            }
            if (lsttClipped && settings.HostHeader == TimeReporter.Converted && !shape.RotateTextWithShape)
            {
                DrawShadow(shape, lsttOriginalObjectRect);
            }
        }

        /// <summary>
        /// Reads the option with AsBool argument 0. The caller checks that ShapeOptions is not
        /// null.
        /// </summary>
        private bool HasObscuredShadow(TShapeProperties shape)
        {
            return shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }
        /// <summary>
        /// Builds one TextTool for the shape and tries the basic shapes first. textRect may narrow
        /// to the area the geometry leaves for text.
        /// </summary>
        private void DrawGeometry(IEmbeddedObjects objects, int objectIndex, TShapeProperties shape, SettingsModel settings, TClippingStyle clipping, bool printAll, ref TUIRectangle shapeRect, ref TUIRectangle textRect)
        {
            TextTool drawer = new TextTool(Canvas, Workbook, shape, settings, shapeRect, Scale, clipping);
            if (DrawBasicShape(objects, drawer, objectIndex, printAll, ref textRect)) return;
            DrawOtherShape(objects, drawer, objectIndex, printAll, ref textRect);
        }

        /// <summary>
        /// Returns false only for types this switch does not handle, so DrawGeometry falls through
        /// to DrawOtherShape. The picture frame and plain rectangle cases leave textRect unchanged,
        /// so text uses the whole shape.
        /// </summary>
        private bool DrawBasicShape(IEmbeddedObjects objects, TextTool drawer, int objectIndex, bool printAll, ref TUIRectangle textRect)
        {
            switch (drawer.TextAlignment)
            {
                case TShapeType.PictureFrame:
                    drawer.Reconnect(objects, objectIndex);
                    break;

                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    drawer.AddLeft();
                    break;

                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    textRect = drawer.StartAttaching();
                    break;

                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    textRect = drawer.TestPoint2D();
                    break;

                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    textRect = drawer.TestBeginArray();
                    break;

                case TShapeType.RightTriangle:
                    textRect = drawer.GetTimeAfter();
                    break;

                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    textRect = drawer.DeepEquals();
                    break;

                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    textRect = drawer.Lines1();
                    break;

                // Parallelogram and FlowChartInputOutput share one geometry call and differ only
                // in the argument passed. The trapezoid and hexagon pairs below work the same way.
                case TShapeType.Parallelogram:

                    textRect = drawer.EndBlock(5400);
                    break;

                case TShapeType.FlowChartInputOutput:

                    textRect = drawer.EndBlock(4320);
                    break;

                case TShapeType.Trapezoid:

                    textRect = drawer.EnumSamples(5400, false);
                    break;

                case TShapeType.FlowChartManualOperation:

                    textRect = drawer.EnumSamples(4320, false);
                    break;

                case TShapeType.Octagon:

                    textRect = drawer.ResolveBuilder();
                    break;

                case TShapeType.Hexagon:

                    textRect = drawer.TestValue(5400);
                    break;

                case TShapeType.FlowChartPreparation:
                    textRect = drawer.TestValue(4320);
                    break;

                case TShapeType.Pentagon:
                    textRect = drawer.FieldLayout();
                    break;

                case TShapeType.Plus:
                    textRect = drawer.AddAll();
                    break;

                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk:
                    textRect = drawer.WriteIndent();
                    break;

                case TShapeType.Cube:
                    textRect = drawer.AddOperator();
                    break;

                case TShapeType.Bevel:
                    textRect = drawer.NavigatorDone();
                    break;

                case TShapeType.FoldedCorner:
                    textRect = drawer.MiDarkBlue();
                    break;

                case TShapeType.SmileyFace:
                    textRect = drawer.TestTwoMaxKeys();
                    break;

                case TShapeType.Donut:
                    textRect = drawer.ConfigureProxy();
                    break;

                case TShapeType.NoSmoking:
                    textRect = drawer.TestIPv4();
                    break;

                case TShapeType.Heart:
                    textRect = drawer.WithFallback();
                    break;

                case TShapeType.LightningBolt:
                    textRect = drawer.MeasureCore();
                    break;

                case TShapeType.Sun:
                    textRect = drawer.FillFrom();
                    break;

                case TShapeType.Moon:
                    textRect = drawer.TestNameUnique();
                    break;

                case TShapeType.Arc:
                    textRect = drawer.SerializeNode();
                    break;

                case TShapeType.BracketPair:
                    // Uses the same call as RoundRectangle.
                    textRect = drawer.StartAttaching();
                    break;

                case TShapeType.Plaque:
                    textRect = drawer.SizeAllocate();
                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Second half of the type dispatch. The default case covers every type neither switch
        /// names, so each shape type gets drawn.
        /// </summary>
        private void DrawOtherShape(IEmbeddedObjects objects, TextTool drawer, int objectIndex, bool printAll, ref TUIRectangle textRect)
        {
            switch (drawer.TextAlignment)
            {
                case TShapeType.WedgeRectCallout:
                    textRect = drawer.GetLineNumber(false);
                    break;

                case TShapeType.WedgeRRectCallout:
                    textRect = drawer.GetLineNumber(true);
                    break;

                case TShapeType.WedgeEllipseCallout:
                    textRect = drawer.TestPoint2D();
                    break;

                case TShapeType.Arrow:
                    textRect = drawer.UpdateMany(false);
                    break;

                case TShapeType.LeftArrow:
                    textRect = drawer.UpdateMany(true);
                    break;

                case TShapeType.UpArrow:
                    textRect = drawer.Negation(true);
                    break;

                case TShapeType.DownArrow:
                    textRect = drawer.Negation(false);
                    break;

                case TShapeType.LeftRightArrow:
                    textRect = drawer.AreSame();
                    break;

                case TShapeType.UpDownArrow:
                    textRect = drawer.Switches();
                    break;

                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    textRect = drawer.NoEvents3();
                    break;

                case TShapeType.NotchedRightArrow:
                    textRect = drawer.NoValueLoose();
                    break;

                case TShapeType.StripedRightArrow:
                    textRect = drawer.DeleteFiles();
                    break;

                case TShapeType.HomePlate:
                    textRect = drawer.StartWebHost();
                    break;

                case TShapeType.Chevron:
                    textRect = drawer.DeleteMessage();
                    break;

                case TShapeType.Seal4:
                    // The star seals share GetBlob and differ in the two arguments passed.
                    textRect = drawer.GetBlob(1, 8000);
                    break;

                case TShapeType.Seal8:
                    textRect = drawer.GetBlob(2, 2800);
                    break;

                case TShapeType.Seal16:
                    textRect = drawer.GetBlob(4, 2800);
                    break;

                case TShapeType.Seal24:
                    textRect = drawer.GetBlob(6, 2800);
                    break;

                case TShapeType.Seal32:
                    textRect = drawer.GetBlob(8, 2800);
                    break;

                case TShapeType.Star:
                    textRect = drawer.SetWindowLong();
                    break;

                case TShapeType.IrregularSeal1:
                    textRect = drawer.IsInReplace2();
                    break;

                case TShapeType.IrregularSeal2:
                    textRect = drawer.ExtendInfinite();
                    break;

                case TShapeType.FlowChartTerminator:
                    textRect = drawer.ExistsById();
                    break;

                case TShapeType.FlowChartManualInput:
                    textRect = drawer.FromObjectGuid();
                    break;

                case TShapeType.FlowChartPunchedCard:
                    textRect = drawer.TryDefaultFor();
                    break;

                case TShapeType.FlowChartSummingJunction:
                    textRect = drawer.RenderZoomIn();
                    break;

                case TShapeType.FlowChartOr:
                    textRect = drawer.GoToDefinition();
                    break;

                case TShapeType.FlowChartCollate:
                    textRect = drawer.TestUpdateBy();
                    break;

                case TShapeType.FlowChartSort:
                    textRect = drawer.TestBsonInt64();
                    break;

                case TShapeType.FlowChartMerge:
                    textRect = drawer.CreateSet();
                    break;

                case TShapeType.FlowChartOnlineStorage:
                    textRect = drawer.TestJoin();
                    break;

                case TShapeType.FlowChartDelay:
                    textRect = drawer.StaticMembers();
                    break;

                case TShapeType.FlowChartOffpageConnector:
                    textRect = drawer.TestIsEm();
                    break;

                case TShapeType.FlowChartDisplay:
                    textRect = drawer.GzipEchoValue();
                    break;

                case TShapeType.FlowChartPredefinedProcess:
                    textRect = drawer.AddScope();
                    break;

                case TShapeType.FlowChartInternalStorage:
                    textRect = drawer.WriteJsonDates();
                    break;

                case TShapeType.HostControl:
                    // Host controls branch again on object type inside DrawHostControl.
                    textRect = DrawHostControl(objects, drawer, objectIndex, RenderOptions, printAll);
                    break;

                default:
                    textRect = drawer.ShouldCheckMap();
                    break;
            }
        }

        /// <summary>
        /// Draws an embedded chart or form control and returns its text rectangle. Every case
        /// except charts and group boxes first calls Reconnect with the object list and index.
        /// </summary>
        private TUIRectangle DrawHostControl(IEmbeddedObjects objects, TextTool drawer, int objectIndex, EventTable options, bool printAll)
        {
            switch (drawer.IpDefault.ObjectType)
            {
                case TObjectType.Chart:
                    // The drawer is cast to BsonBinaryData and wrapped so the chart can be
                    // rendered through this same renderer. The returned rectangle comes from the
                    // drawer.
                    EndpointFor(new MongoHash((BsonBinaryData)drawer), objectIndex, options, printAll);
                    return drawer.WuQuantizer;

                case TObjectType.CheckBox:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.ParseStub(objectIndex);

                case TObjectType.OptionButton:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.PageEvery(objectIndex);

                case TObjectType.GroupBox:
                    return drawer.TestTrueFalse(objectIndex);

                case TObjectType.Button:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.LongStringTest();

                case TObjectType.ComboBox:
                    drawer.Reconnect(objects, objectIndex);
                    // List-style controls and spinners also get the options, flag and coordinate
                    // mapper, as text layout does.
                    return drawer.NewSet(objectIndex, RenderOptions, RenderFlag, Coords);

                case TObjectType.ListBox:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.RemapStandard(objectIndex, RenderOptions, RenderFlag, Coords);

                case TObjectType.Spinner:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.CompareSelect(objectIndex, RenderOptions, RenderFlag, Coords);

                case TObjectType.ScrollBar:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.FileUrl(objectIndex, RenderOptions, RenderFlag, Coords);

                default:
                    drawer.Reconnect(objects, objectIndex);
                    return drawer.WuQuantizer;

            }
        }

        /// <summary>
        /// Renders the specified chart.
        /// </summary>
        public void EndpointFor(MongoHash chart, int objectIndex, EventTable options, bool printAll)
        {
            // A missing chart, or one with no series, draws nothing at all, not even its embedded
            // objects.
            ExcelChart lrChart = chart.SocketTimeout.GetChart(objectIndex, chart.IpDefault.ObjectPathAbsolute);
            if (lrChart == null || lrChart.SeriesCount == 0) return;
            chart.InvokeCancel(lrChart, options);

            // Gathers the chart's own objects, numbered from 1, with each index stored in
            // RepeatInterval because AdjustBy reads it as the object index.
            MemberKind shpList = new MemberKind();
            for (int i = 1; i <= lrChart.ObjectCount; i++)
            {
                TShapeProperties shp = lrChart.GetObjectProperties(i, true);
                shp.RepeatInterval = i;
                shpList.PushToken(shp);
            }
            if (shpList.RequiredArity > 0)
            {
                // Recurses through AdjustBy with the chart as the object source, a one-cell range
                // and the chart's rectangle as bounds. The same hide flags and printAll apply
                // inside the chart.
                AdjustBy(lrChart, shpList, new TXlsCellRange(1, 1, 1, 1), chart.WuQuantizer, printAll);
            }
        }
        /// <summary>
        /// Lays out a shape's rich text inside its rectangle minus the text margins. Alignment
        /// comes from TextFlags, direction from TextRotation, and the font from the theme when one
        /// is set. Nothing is drawn for empty text, and ShapeOptions must not be null.
        /// </summary>
        internal void DrawShadow(TShapeProperties shape, TUIRectangle shapeRect)
        {
            if (shape.Text == null || shape.Text.Length == 0) return;
            // Opens a clipping scope that the outer finally closes with IsClosureType.
            Canvas.TestInt64Shell();
            try
            {
                // Margins are read in EMUs and divided by 12700 to get points. The defaults 91440
                // and 45720 give 7.2 points left and right and 3.6 points top and bottom.
                double left = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440) / 12700.0;
                double right = shape.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440) / 12700.0;
                double top = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720) / 12700.0;
                double bottom = shape.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720) / 12700.0;
                // When the option read with AsBool argument 3 is set, the fixed margins of 1.44
                // points left and 1.8 points top replace the stored ones, and right and bottom
                // become zero.
                if (shape.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    left = 0.02 * 72;
                    right = 0;
                    top = 2.5e-2 * 72;
                    bottom = 0;
                }

                // Negative width or height is possible when the margins exceed the shape. The
                // value is passed on as it is.
                TUIRectangle recAll = new TUIRectangle(shapeRect.Left + left, shapeRect.Top + top, shapeRect.Width - left - right, shapeRect.Height - top - bottom);
                bool wrap = true;
                bool lsttHShadow = false;
                THFlxAlignment lsttHorzAlign = THFlxAlignment.left;
                TVFlxAlignment lsttVertAlign = TVFlxAlignment.top;
                QValue lsttVQValue = QValue.Plain404;
                ParseMode lsttQMode = ParseMode.Vshape;
                // Bits 4 to 6 of TextFlags choose the vertical alignment: 2 is center, 3 is
                // bottom, 4 is justify and anything else is top. Example: 0x24 & 0x70 is 0x20, and
                // shifting right by 4 gives 2, so center.
                switch ((shape.TextFlags & 0x70) >> 4)
                {
                    case 2: lsttQMode = ParseMode.ConvertVisitor;
                        lsttVertAlign = TVFlxAlignment.center;
                        break;
                    case 3: lsttQMode = ParseMode.StateAcquired;
                        lsttVertAlign = TVFlxAlignment.bottom;
                        break;
                    case 4: lsttQMode = ParseMode.Vshape;
                        lsttVertAlign = TVFlxAlignment.justify;
                        break;
                }
                // Bits 1 to 3 choose the horizontal alignment: 2 is center, 3 is right, 4 is
                // justify and anything else is left. For 0x24, 0x24 & 0x0E is 0x04, and shifting
                // right by 1 gives 2, so center.
                switch ((shape.TextFlags & 0x0E) >> 1)
                {
                    case 2: lsttVQValue = QValue.TriggersByKey;
                        lsttHorzAlign = THFlxAlignment.center;
                        break;
                    case 3: lsttVQValue = QValue.ImportCss;
                        lsttHorzAlign = THFlxAlignment.right;
                        break;
                    case 4: lsttVQValue = QValue.Plain404;
                        lsttHorzAlign = THFlxAlignment.justify;
                        break;
                }
                double lsttTextRotation = 0;
                bool lsttVTextAlign = false;
                // 1 marks vertical text, 2 and 3 turn it by 90 and -90 degrees, and any other
                // value leaves it horizontal.
                switch (shape.TextRotation)
                {
                    case 1: lsttVTextAlign = true;
                        break;
                    case 2: lsttTextRotation = 90;
                        break;
                    case 3: lsttTextRotation = -90;
                        break;
                }

                // Defaults are black Arial with Size20 of 200, used when there is no theme font or
                // its scheme is None.
                TUIColor lsttTextColor = Colors.Black;
                TFlxFont lFont = new TFlxFont();
                lFont.Name = "Arial";
                lFont.Size20 = 200;

                // For a Minor or Major scheme, the theme's Latin typeface and the shape's theme
                // colour replace the defaults. With scheme None both defaults remain.
                if (shape.ShapeThemeFont != null)
                {
                    TThemeFontScheme lFontScheme = Workbook.GetThemeNoClone().Elements.FontScheme;
                    TThemeFont lsttThemeFont = null;
                    switch (shape.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None:
                            lsttThemeFont = null;
                            break;

                        case TFontScheme.Minor:
                            lsttThemeFont = lFontScheme.MinorFont;
                            break;

                        case TFontScheme.Major:
                            lsttThemeFont = lFontScheme.MajorFont;
                            break;
                    }
                    if (lsttThemeFont != null)
                    {
                        lFont.Name = lsttThemeFont.Latin.TypefaceName(Workbook);
                        lsttTextColor = shape.ShapeThemeFont.ThemeColor.ToColor(Workbook);
                    }
                }
                JArray lsttPlainTextPositions = new JArray(TFlxFontStyles.None);
                Canvas.AddTagSet(LevelsDialog.MetaInfo, null);
                try
                {
                    // Tabs are expanded before layout. The text is laid out with context reading
                    // order, wrapping on, and recAll as the area inside the margins.
                    UrlStatus lsttRichFmt = new UrlStatus(PerformDelete(shape.TextAsRichString(Workbook)), TFlxReadingOrder.Context);
                    FixedField.CheckModifiers(Workbook, Canvas, RenderOptions, Scale, RenderFlag, Coords, -1, -1, ref recAll, ref shapeRect, null, true,
                        lsttHShadow, 0, wrap, false, lsttHorzAlign, lsttVertAlign, lsttTextRotation, lsttVTextAlign, lFont, ref lsttTextColor, ref lsttPlainTextPositions, ref lsttVQValue, lsttQMode, 0, lsttRichFmt, false, true, 0, null, false, false);
                }
                finally
                {
                    // Closes the MetaInfo tag opened just above even if layout throws.
                    Canvas.ReadFor();
                }
            }
            finally
            {
                Canvas.IsClosureType();
            }

        }

        /// <summary>
        /// Replaces each tab with eight spaces and returns the text from Replace.
        /// </summary>
        internal static TRichString PerformDelete(TRichString text)
        {
            return text.Replace("\t", "        ");
        }
        /// <summary>
        /// Renders one shape alone into an image sized to its rotated and shadowed bounds at dpi.
        /// It returns null for comments, shapes with no anchor, empty or negative sizes, and when
        /// returnImage is false. In that last case origin, imageRect and imageSize are still
        /// filled, so callers can measure without drawing.
        /// </summary>
        public static TUIImage TestInstances(ExcelFile workbook, double dpi, TUISmoothingMode smoothingMode, bool imageFlag, TUIInterpolationMode interpolationMode, int objectIndex, TShapeProperties shape, bool returnImage, TUIColor backColor, double zoom, out TPointF origin, out TUIRectangle imageRect, out TUISize imageSize)
        {
            TShapeProperties lsttShape = shape;
            origin = TPointF.Empty;
            imageRect = TUIRectangle.Empty;
            imageSize = TUISize.Empty;

            if (lsttShape.ObjectType == TObjectType.Comment) return null;

            // A path ending in "\0" stands for the first child of a group, so the shape whose path
            // drops those two characters is rendered instead.
            if (lsttShape.ObjectPathAbsolute.Length > 2 && lsttShape.ObjectPathAbsolute.EndsWith("\\0"))
                lsttShape = workbook.GetObjectProperties(-1, lsttShape.ObjectPathAbsolute.Substring(0, lsttShape.ObjectPathAbsolute.Length - 2), true);

            TClientAnchor lsttAnchor = lsttShape.NestedAnchor;
            if (lsttAnchor == null) return null;
            MemberKind shpList = new MemberKind();
            // Stores the caller's index on the shape, because AdjustBy passes RepeatInterval on as
            // the object index.
            lsttShape.RepeatInterval = objectIndex;
            shpList.PushToken(lsttShape);

            double lsttBottom; double lsttRight; int minimumPixelsW; int minimumPixelsH; double lsttLeft; double lsttTop; TUIRectangle lsttBounds;

            if (!CalcImageBounds(workbook, dpi, zoom, lsttShape, ref origin, ref imageRect, ref imageSize, lsttAnchor, out lsttRight, out lsttBottom, out lsttBounds, out minimumPixelsW, out minimumPixelsH, out lsttLeft, out lsttTop)) return null;

            if (!returnImage) return null;

            // The image is sized in whole pixels by CalcImageBounds and disposed after
            // RestartProcess produces the result.
            using (ReplDelegate lsttImage = ReplDelegate.GenKeyword(dpi, smoothingMode, imageFlag, interpolationMode, backColor, minimumPixelsW, minimumPixelsH))
            {
                using (EventTable lsttOptions = new EventTable())
                {
                    GroupBy lsttCanvas = lsttImage.HtmlDecode();
                    // GetJobKeys here is paired with BitwiseOr in the finally, so the canvas is
                    // closed before the image is read.
                    lsttCanvas.GetJobKeys();
                    try
                    {
                        // The mapper gets the offsets and size from CalcImageBounds, so the
                        // shape's top-left corner moves to the image origin. printAll is true, so
                        // shapes that do not print are still rendered.
                        MyBinaryReader lsttCoords = new MyBinaryReader(new TUIRectangle(lsttLeft, lsttTop, lsttRight, lsttBottom), zoom);
                        AliasManager lsttRenderer = new AliasManager(workbook, lsttCanvas, lsttOptions, zoom, THidePrintObjects.None, false, lsttCoords);
                        lsttRenderer.AdjustBy(workbook, shpList, TXlsCellRange.FullRange(), lsttBounds, true);
                    }
                    finally
                    {
                        lsttCanvas.BitwiseOr();
                    }
                }
                // Called after the canvas is closed, while the image object is still alive.
                return lsttImage.RestartProcess();
            }
        }

        /// <summary>
        /// Computes the output size in points and pixels, and where the shape sits in it, for a
        /// shape that may be nested, rotated and shadowed. Returns false when no usable size
        /// exists. width and height are in points before zoom, while bounds and imageRect include
        /// zoom.
        /// </summary>
        private static bool CalcImageBounds(ExcelFile workbook, double dpi, double zoom, TShapeProperties shape, ref TPointF origin, ref TUIRectangle imageRect, ref TUISize imageSize, TClientAnchor anchor, out double width, out double height, out TUIRectangle bounds, out int pixelsW, out int pixelsH, out double offsetX, out double offsetY)
        {
            bounds = TUIRectangle.Empty;
            pixelsW = 0; pixelsH = 0;
            offsetX = 0; offsetY = 0;
            double toPoints = 0;


            // The same rotation rule as GetShapeRect: a single flip reverses the angle.
            if (shape.ShapeOptions != null)
            {
                toPoints = shape.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if ((shape.FlipH ^ shape.FlipV)) toPoints = -toPoints;
            }
            width = 0;
            height = 0;

            TClientAnchor lsttAnchor = anchor;

            TUISize lsttScale = new TUISize(1, 1);

            string objectPath = shape.ObjectPathAbsolute;

            // Shapes inside groups have no sheet anchor of their own. The top-level anchor is used
            // and the size is scaled by each child anchor along the path.
            if (lsttAnchor.ChildAnchor != null || IsNestedPath(objectPath))
            {
                if (!FindNestedAnchor(workbook, objectPath, ref lsttAnchor, ref lsttScale))
                {
                    return false;
                }
            }

            // Fills height and width in points from the anchor. They are then scaled by the group
            // factors.
            lsttAnchor.CalcImageCoordsInPoints(ref height, ref width, workbook);
            height *= lsttScale.Height;
            width *= lsttScale.Width;
            // Zero width with non-zero height, or the reverse, still passes. Only a shape with
            // both sides zero is rejected.
            if (width < 0 || height < 0) return false;
            if (width == 0 && height == 0) return false;

            // Swaps the box for near-quarter-turn angles before the rotated bounds are computed,
            // as drawing does.
            imageRect = new TUIRectangle(0, 0, width * zoom, height * zoom);
            bool lsttFl = SwapForRotation(ref imageRect, toPoints);
            bounds = CalcRotatedBounds(imageRect.Height, imageRect.Width, shape, toPoints);
            // Pixels round up, plus one spare, so no edge is cut. Example: bounds 100 points wide
            // at 96 dpi gives 133.33, which rounds up to 134, plus 1 is 135.
            pixelsW = (int)(Math.Ceiling((bounds.Width) * dpi / 72.0)) + 1;
            pixelsH = (int)(Math.Ceiling((bounds.Height) * dpi / 72.0)) + 1;
            imageSize = new TUISize(pixelsW, pixelsH);
            // Converts the whole pixel size back to points. With 135 pixels at 96 dpi the width
            // becomes 101.25, slightly more than the bounds.
            imageRect = new TUIRectangle(bounds.Left, bounds.Top, pixelsW * 72 / dpi, pixelsH * 72 / dpi);
            // Offsets move the bounds' top-left to zero. After a swap they also undo the
            // half-difference of the sides that SwapForRotation introduced.
            offsetX = lsttFl ? (height - width) / 2 - bounds.X : -bounds.X;
            offsetY = lsttFl ? -(height - width) / 2 - bounds.Y : -bounds.Y;
            // origin is the anchor's first-corner offset minus the shift, giving where the image's
            // top-left lies relative to the anchor.
            origin = new TPointF(lsttAnchor.Dx1Points(workbook) - offsetX, lsttAnchor.Dy1Points(workbook) - offsetY);
            return true;
        }

        /// <summary>
        /// True when the path has a backslash after its first character. "\5" is not nested but
        /// "\5\2" is. Null or empty paths are not.
        /// </summary>
        private static bool IsNestedPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            return path.Substring(1).Contains("\\");
        }

        /// <summary>
        /// Follows a path of the form "\id\i\j..." from the top-level shape id through zero-based
        /// child indices. It returns that shape's anchor and the product of the child anchor spans.
        /// Any malformed segment, out-of-range index, missing child anchor or negative scale gives
        /// false.
        /// </summary>
        private static bool FindNestedAnchor(ExcelFile workbook, string path, ref TClientAnchor anchor, ref TUISize scale)
        {
            string truncated = path;
            // Only paths starting with a backslash are accepted. The first segment must be
            // non-empty and numeric.
            if (!truncated.StartsWith("\\")) return false;
            truncated = truncated.Substring(1);
            int backSl = truncated.IndexOf("\\");
            if (backSl < 0) backSl = truncated.Length;
            if (backSl <= 0) return false;
            truncated = truncated.Substring(0, backSl);

            int shapeId;
            if (!int.TryParse(truncated, out shapeId)) return false;

            // The top-level shape is looked up by the parsed id, and its anchor becomes the result
            // anchor.
            TShapeProperties lsttShape = workbook.GetObjectProperties(shapeId, true);
            anchor = lsttShape.NestedAnchor;

            // Moves backSl onto the backslash after the first segment in the full path. Example:
            // "\12\0\3" parses 12 and leaves backSl at 3. The loop then reads "0" between
            // positions 4 and 5 and "3" after position 6.
            backSl++;
            int nextBackSl;
            while (backSl + 1 < path.Length)
            {
                nextBackSl = path.IndexOf("\\", backSl + 1);
                if (nextBackSl < 0) nextBackSl = path.Length;

                int childId;
                if (!int.TryParse(path.Substring(backSl + 1, nextBackSl - backSl - 1), out childId)) return false;

                // Indices in the path start at 0, while Children starts at 1, hence the +1.
                if (childId < 0 || childId >= lsttShape.ChildrenCount) return false;
                lsttShape = lsttShape.Children(childId + 1);
                if (lsttShape.NestedAnchor == null || lsttShape.NestedAnchor.ChildAnchor == null) return false;

                TChildAnchor lch = lsttShape.NestedAnchor.ChildAnchor;
                // Each level multiplies the scale by its child anchor's span on each axis. A
                // negative product fails, while zero passes here and makes the size check fail
                // later.
                scale.Width *= lch.Dx2 - lch.Dx1;
                if (scale.Width < 0) return false;

                scale.Height *= lch.Dy2 - lch.Dy1;
                if (scale.Height < 0) return false;

                backSl = nextBackSl;
            }
            return true;
        }

        /// <summary>
        /// Returns the box around the shape at the origin after rotation, grown to include every
        /// shadow copy.
        /// </summary>
        private static TUIRectangle CalcRotatedBounds(double height, double width, TShapeProperties shape, double rotation)
        {
            TUIRectangle updateRecDraw = new TUIRectangle(0, 0, width, height);
            TUIRectangle rect = updateRecDraw;
            AddShadowBounds(shape, updateRecDraw, ref rect, rotation);
            return rect;
        }

        /// <summary>
        /// Rotates result about its own centre, then adds each shadow copy. Each copy is the
        /// unrotated rect offset at scale 1, made positive and rotated about its own centre.
        /// </summary>
        private static void AddShadowBounds(TShapeProperties shape, TUIRectangle rect, ref TUIRectangle result, double rotation)
        {
            RotateRect(shape, result, ref result, rotation);

            // Copies are added only when the option read with AsBool argument 1 is set, the same
            // check DrawShape uses for its non-main passes.
            if (shape.ShapeOptions != null && shape.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1))
            {
                int lsttCases = 1;
                THtmlEngine lsttShadowType = THtmlEngine.Request;
                if (shape.ShapeOptions != null)
                {
                    lsttShadowType = (THtmlEngine)shape.ShapeOptions.AsLong(TShapeOption.shadowType, (int)THtmlEngine.Request);
                }
                // Two copies for the double-shadow types, matching the two passes AdjustBy draws
                // for them.
                if (lsttShadowType == THtmlEngine.SearchInfo || lsttShadowType == THtmlEngine.UnquotedString) lsttCases = 2;

                for (int i = 0; i < lsttCases; i++)
                {
                    TUIRectangle lsttActRect = rect;
                    ClearExpired(1, shape, ref lsttActRect, i + 1);
                    lsttActRect.MakePositive();
                    RotateRect(shape, lsttActRect, ref lsttActRect, rotation);
                    result = TUIRectangle.Union(lsttActRect, result);
                }
            }
        }
        /// <summary>
        /// Rotates the X coordinate about center with the Y axis pointing down, since center.Y -
        /// point.Y flips it. Only X changes.
        /// </summary>
        private static void RotateX(TPointF center, double sin, double cos, ref TPointF point)
        {
            point.X = center.X + (point.X - center.X) * cos - (center.Y - point.Y) * sin;
        }

        /// <summary>
        /// The Y counterpart of RotateX, with the same downward Y axis. Only Y changes.
        /// </summary>
        private static void RotateY(TPointF center, double sin, double cos, ref TPointF point)
        {
            point.Y = center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos);
        }

        /// <summary>
        /// Returns the axis-aligned box of rect rotated about the centre of centerRect. It computes
        /// X from one pair of opposite corners and Y from the other, swapping the pairs in the
        /// second and fourth quarter-turns. A zero angle leaves rect unchanged.
        /// </summary>
        private static void RotateRect(TShapeProperties shape, TUIRectangle centerRect, ref TUIRectangle rect, double rotation)
        {
            if (rotation == 0)
            {
                return;
            }

            //Rotation is clockwise. As we are rotating the shape instead of the rect. We need to rotate couterclockwise the corners.
            double lRotation = -rotation;
            // Normalizes the negated angle into [0, 360), as SwapForRotation does.
            for (; lRotation < 0; lRotation += 360)
            {

            }
            lRotation %= 360;
            // In [0, 90) and (180, 270) the right-bottom and left-top corners give the horizontal
            // extremes. Otherwise the pairs are swapped below so the formulas still pick the
            // extremes.
            bool normalOrientation = lRotation < 90 || lRotation > 180 && lRotation < 270;

            TPointF pRBottom = new TPointF(rect.Right, rect.Bottom);
            TPointF pLTop = new TPointF(rect.Left, rect.Top);
            TPointF pRTop = new TPointF(rect.Right, rect.Top);
            TPointF pLBottom = new TPointF(rect.Left, rect.Bottom);

            if (!normalOrientation)
            {
                TPointF lsttPoint = pRBottom;
                pRBottom = pRTop;
                pRTop = lsttPoint;

                lsttPoint = pLTop;
                pLTop = pLBottom;
                pLBottom = lsttPoint;
            }

            TPointF lsttC = new TPointF((centerRect.Left + centerRect.Right) / 2, (centerRect.Top + centerRect.Bottom) / 2);

            double lsttRad = lRotation * Math.PI / 180;
            double lsttCos = Math.Cos(lsttRad);
            double lsttSin = Math.Sin(lsttRad);


            // Example: rect (0, 0, 100, 40) at rotation -90 gives 90, so the pairs are swapped and
            // the centre is (50, 20). X comes to 30 and 70 and Y to -30 and 70, which gives a 40
            // by 100 box about the same centre.
            RotateX(lsttC, lsttSin, lsttCos, ref pRBottom);
            RotateX(lsttC, lsttSin, lsttCos, ref pLTop);
            RotateY(lsttC, lsttSin, lsttCos, ref pRTop);
            RotateY(lsttC, lsttSin, lsttCos, ref pLBottom);

            // Min and max make the result independent of which corner of each pair ends up first.
            rect = TUIRectangle.FromLTRB(Math.Min(pRBottom.X, pLTop.X), Math.Min(pRTop.Y, pLBottom.Y), Math.Max(pRBottom.X, pLTop.X), Math.Max(pRTop.Y, pLBottom.Y));
        }

        /// <summary>
        /// Writes one shape as an SVG document, either to outStream or to a string. It returns null
        /// for comments, shapes with no anchor or no size. The returned string holds the SVG only
        /// when outStream is null, because otherwise the builder is never written to.
        /// </summary>
        internal static string GetStackValue(System.IO.Stream outStream, ExcelFile workbook, int objectIndex, TShapeProperties shape, TUIColor backColor, double zoom, TSVGExportType exportType, string prefix, string title, string description, IEnumerable<TSVGAttribute> attributes, System.Text.Encoding encoding, out TPointF origin, out TUIRectangle imageRect)
        {
            origin = TPointF.Empty;
            imageRect = TUIRectangle.Empty;
            TUISize imageSize = TUISize.Empty;

            if (shape.ObjectType == TObjectType.Comment) return null;

            TClientAnchor lsttAnchor = shape.NestedAnchor;
            if (lsttAnchor == null) return null;

            MemberKind shpList = new MemberKind();
            shape.RepeatInterval = objectIndex;
            shpList.PushToken(shape);

            double lsttBottom; double lsttRight; int minimumPixelsW; int minimumPixelsH; double lsttLeft; double lsttTop; TUIRectangle lsttBounds;

            // Bounds are computed at a fixed 90 dpi. The pixel counts are not used here; the size
            // comes from width and height in points.
            if (!CalcImageBounds(workbook, 90, zoom, shape, ref origin, ref imageRect, ref imageSize, lsttAnchor, out lsttRight, out lsttBottom, out lsttBounds, out minimumPixelsW, out minimumPixelsH, out lsttLeft, out lsttTop)) return null;

            System.Text.StringBuilder lsttBuf = new System.Text.StringBuilder();
            System.Xml.XmlWriterSettings lsttSettings = new System.Xml.XmlWriterSettings();
            if (encoding != null) lsttSettings.Encoding = encoding;
            // A standalone document gets its declaration from the processing instruction written
            // below, so the writer's own declaration is always left out.
            lsttSettings.OmitXmlDeclaration = exportType != TSVGExportType.Standalone;
            System.Xml.XmlWriter lsttXMLW;
            if (outStream != null)
                lsttXMLW = System.Xml.XmlWriter.Create(outStream, lsttSettings);
            else
                lsttXMLW = System.Xml.XmlWriter.Create(lsttBuf, lsttSettings);


            try
            {
                using (EventTable lsttOptions = new EventTable())
                {
                    // The encoding name written into the declaration defaults to utf-8 when no
                    // encoding is given.
                    if (exportType == TSVGExportType.Standalone)
                    {
                        string lsttEncName = encoding == null ? "utf-8" : encoding.WebName;
                        lsttXMLW.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + lsttEncName + "\" standalone = \"no\"");
                    }
                    AtomController lsttCanvas = new AtomController(lsttXMLW, prefix, false);
                    // Starts the document with title, description, size in points and extra
                    // attributes before GetJobKeys. Drawing then uses the same AdjustBy path as
                    // image export.
                    lsttCanvas.PeekByte(title, description, new TUISize(lsttRight, lsttBottom), attributes);
                    lsttCanvas.GetJobKeys();
                    try
                    {
                        MyBinaryReader lsttCoords = new MyBinaryReader(new TUIRectangle(lsttLeft, lsttTop, lsttRight, lsttBottom), zoom);
                        AliasManager lsttRenderer = new AliasManager(workbook, lsttCanvas, lsttOptions, zoom, THidePrintObjects.None, false, lsttCoords);
                        lsttRenderer.AdjustBy(workbook, shpList, TXlsCellRange.FullRange(), lsttBounds, true);
                    }
                    finally
                    {
                        lsttCanvas.BitwiseOr();
                    }
                    // GetRequest and the end of the document come after BitwiseOr has closed the
                    // canvas scope.
                    lsttCanvas.GetRequest();
                    lsttXMLW.WriteEndDocument();
                }

            }
            finally
            {
                // Closes the writer even when drawing throws, which also flushes output to
                // outStream.
                lsttXMLW.Close();
            }
            // Read only after the writer is closed, so everything buffered has reached the
            // builder.
            return lsttBuf.ToString();
        }
    }
}
