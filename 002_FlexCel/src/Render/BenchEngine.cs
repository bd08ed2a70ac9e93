/*
 * Draws a worksheet's drawing objects onto an IFlxGraphics canvas, and exports one shape on its
 * own as a bitmap (AddTask) or as SVG (TrimGenId). Both exporters use FatalException to work out
 * the shape's point size, rotated bounds, pixel size and drawing offset. They then build a
 * BenchEngine on a fresh canvas and call NativePath. For each shape, NativePath runs shadow passes
 * and then a main pass through the recursive SaveState. SaveState resolves bounds and rotation,
 * sets transforms, dispatches on shape type, descends into group children and finally draws the
 * text through ReportError. A chart host control re-enters NativePath through CopyFrom with the
 * chart's own objects, and comment text comes from the id-keyed map that PushTail fills.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
using System.Text;
using System.Xml;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// Internal class used to draw shapes. Not ready for public consumption.
    /// </summary>
    internal class BenchEngine
    {
        /// <summary>
        /// Workbook read during drawing for print-comment mode, theme fonts, hyperlinks and comment
        /// placement. It is also handed to every shape-drawing helper.
        /// </summary>
        [Borrower]
        private readonly ExcelFile excelFile;
        /// <summary>
        /// Target canvas for every draw call. Methods here pair SaveState/RestoreState and
        /// SaveTransform/ResetTransform in finally blocks, so that an exception does not leave a
        /// transform or clip applied.
        /// </summary>
        private readonly IFlxGraphics Graphics;
        [Borrower]
        private readonly UshortParser topImageReader;
        /// <summary>
        /// Multiplier from points to canvas units. It is applied to shadow offsets, text margins
        /// and the label border.
        /// </summary>
        private readonly double baseScale;
        /// <summary>
        /// The Images flag makes NativePath draw nothing at all. The Hyperlynks flag stops
        /// hyperlink areas from being emitted in the main pass.
        /// </summary>
        private readonly THidePrintObjects printObjects;
        private readonly bool hasRootClass;
        private readonly bool optimizeForPrintQuality;
        private readonly bool printBlackAndWhite;
        private readonly GotoOrigin sheetZoomState;
        private readonly TUIRectangle sheetClipRect;
        /// <summary>
        /// Maps a comment's object id to its text and anchor cell. PlaceComment uses it to position
        /// comment boxes, and GetCommentText uses it to fetch their text.
        /// </summary>
        private readonly Dictionary<int, NullAstNode> commentItems;

        /// <summary>
        /// When comments is null, the engine builds and owns its own map from the workbook.
        /// Otherwise it keeps the caller's dictionary instance and reads it directly.
        /// </summary>
        internal BenchEngine(ExcelFile xls, IFlxGraphics graphics, UshortParser charHolder, double scale, THidePrintObjects hidePrintObjects, bool rootClass, bool printQuality, GotoOrigin zoomState, TUIRectangle clipRect, Dictionary<int, NullAstNode> comments)
        {
            excelFile = xls;
            Graphics = graphics;
            topImageReader = charHolder;
            baseScale = scale;
            printObjects = hidePrintObjects;
            hasRootClass = rootClass;
            optimizeForPrintQuality = printQuality;
            // Black-and-white printing is taken from the workbook rather than from a parameter.
            // Every shape helper created later receives it.
            printBlackAndWhite = xls.PrintBlackAndWhite;
            sheetZoomState = zoomState;
            sheetClipRect = clipRect;
            // Both exporters pass null, so each export collects the comment texts again through
            // PushTail.
            if (comments == null)
            {
                commentItems = new Dictionary<int, NullAstNode>();
                PushTail(xls, commentItems);
                return;
            }
            commentItems = comments;
        }

        /// <summary>
        /// Swaps width and height around the same centre when the angle is nearer to a quarter turn
        /// than to an axis. It returns whether a swap happened, which callers use to correct
        /// offsets.
        /// </summary>
        static private bool TransformBounds(ref TUIRectangle bounds, double angle)
        {
            while (angle < 0) angle += 360;
            angle %= 360;

            // Example: rect (0,0,100,40) at 90° has centre (50,20) and becomes (30,-30,40,100);
            // angles below 45 or from 135 to under 225 leave the rect as it is.
            if ((angle >= 45 && angle < 135) || (angle >= 225 && angle < 315))
            {
                double centerX = bounds.X + bounds.Width / 2;
                double centerY = bounds.Y + bounds.Height / 2;
                double halfWidth = bounds.Width / 2;
                double halfHeight = bounds.Height / 2;
                bounds.X = centerX - halfHeight;
                bounds.Y = centerY - halfWidth;
                double oldWidth = bounds.Width;
                bounds.Width = bounds.Height;
                bounds.Height = oldWidth;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Computes everything needed to rasterise one shape: its size in points, its rotated and
        /// shadow-extended bounds, the pixel dimensions, and the offset from its anchor. It returns
        /// false when the parent anchor chain cannot be resolved, or when the size is negative or
        /// zero in both directions.
        /// </summary>
        static private bool FatalException(ExcelFile xls, double resolution, double scale, TShapeProperties shapeProperties, ref TPointF offset, ref TUIRectangle clipRect, ref TUISize size,
            TClientAnchor anchor, out double widthPts, out double heightPts,
            out TUIRectangle bounds, out int width, out int height, out double actualLeft, out double actualTop)
        {
            bounds = TUIRectangle.Empty;

            width = 0;
            height = 0;
            actualLeft = 0;
            actualTop = 0;
            double angle = 0;

            if (shapeProperties.ShapeOptions != null)
            {
                // The rotation is read from the shape options. Flipping exactly one axis reverses
                // the visual direction of rotation, so the angle is negated; a double flip keeps
                // the sign.
                angle = shapeProperties.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shapeProperties.FlipH ^ shapeProperties.FlipV) angle = -angle;             
            }

            heightPts = 0;
            widthPts = 0;

            TClientAnchor clientAnchor = anchor;
            TUISize parentShapeScale = new TUISize(1, 1);
            string objectPath = shapeProperties.ObjectPathAbsolute;
            // Shapes inside a group carry a child anchor relative to the group, so the sheet-level
            // anchor of the top-level group and the accumulated child scale are fetched instead.
            if (clientAnchor.ChildAnchor != null || HasParent(objectPath))
            {
                if (!FindParentClientAnchor(xls, objectPath, ref clientAnchor, ref parentShapeScale)) return false;
            }

            // The anchor gives the unscaled size in points. The parent scale, which is the product
            // of the nested child spans, shrinks it to the part the nested shape covers.
            clientAnchor.CalcImageCoordsInPoints(ref heightPts, ref widthPts, xls);
            heightPts = heightPts * parentShapeScale.Height;
            widthPts = widthPts * parentShapeScale.Width;
            // A zero width alone is accepted, which allows for lines; only a size that is zero in
            // both directions is rejected.
            if (widthPts < 0) return false;
            if (heightPts < 0) return false;
            if (widthPts == 0 && heightPts == 0) return false;
            // The clip starts at the origin with the size scaled by scale, then gets swapped for
            // near-quarter-turn rotations.
            clipRect = new TUIRectangle(0, 0, widthPts * scale, heightPts * scale);

            bool mustResetTransform = TransformBounds(ref clipRect, angle);

            // Width and height are passed to GetBounds in the order (Height, Width), which matches
            // its parameter order. The returned bounds can grow past the clip to take in rotation
            // and shadows.
            bounds = GetBounds(clipRect.Height, clipRect.Width, shapeProperties, angle);

            // Pixels come from points times resolution/72, plus one pixel of slack; e.g. 100 pt at
            // 96 dpi gives ceil(133.33)+1 = 135 pixels.
            width = (int)Math.Ceiling(bounds.Width * resolution / 72) + 1;
            height = (int)Math.Ceiling(bounds.Height * resolution / 72) + 1;

            size = new TUISize(width, height);

            // The clip is recomputed from whole pixels back in points, e.g. 135*72/96 = 101.25 pt,
            // so it covers exactly the pixel canvas.
            clipRect = new TUIRectangle(bounds.Left, bounds.Top, width * 72 / resolution, height * 72 / resolution);

            // Bounds can start at negative coordinates because of shadows or rotation; negating
            // them moves the drawing into the canvas. A swapped shape is also shifted by half of
            // the height/width difference to undo the centre-preserving swap.
            actualLeft = mustResetTransform ? (heightPts - widthPts) / 2 - bounds.X : -bounds.X;
            actualTop = mustResetTransform ? -(heightPts - widthPts) / 2 - bounds.Y : -bounds.Y;

            // The offset tells the caller where the image's top-left corner sits relative to the
            // anchor's first cell.
            offset = new TPointF(clientAnchor.Dx1Points(xls) - actualLeft, clientAnchor.Dy1Points(xls) - actualTop);
            return true;
        }

        /// <summary>
        /// True when a backslash appears after the leading character, e.g. "\3\1" has a parent
        /// while "\3" and an empty path do not.
        /// </summary>
        static private bool HasParent(string objectPath)
        {
            if (string.IsNullOrEmpty(objectPath)) return false;
            // Substring(1) skips the leading separator, so a path of just "\" gives an empty
            // string and no parent.
            return objectPath.Substring(1).Contains("\\");
        }

        /// <summary>
        /// Walks a path such as "\3\1\2". The first number is a top-level object index whose nested
        /// anchor becomes the result, and each following number is a zero-based child index. The
        /// scale is multiplied by each child anchor's span along the way. It returns false on any
        /// malformed segment, out-of-range child, missing child anchor or negative span.
        /// </summary>
        static private bool FindParentClientAnchor(ExcelFile xls, string objectPath, ref TClientAnchor resultingClientAnchor, ref TUISize parentShapeScale)
        {
            string remainingObjectPath = objectPath;

            // Paths that do not start with the separator cannot be resolved, and the caller then
            // skips the shape.
            if (!remainingObjectPath.StartsWith("\\")) return false;
            remainingObjectPath = remainingObjectPath.Substring(1);

            int nextDivider = remainingObjectPath.IndexOf("\\", StringComparison.Ordinal);
            if (nextDivider < 0) nextDivider = remainingObjectPath.Length;

            // An empty first segment, as in "\\1", is rejected before parsing.
            if (nextDivider <= 0) return false;

            remainingObjectPath = remainingObjectPath.Substring(0, nextDivider);

            int i;
            if (!int.TryParse(remainingObjectPath, out i)) return false;
            TShapeProperties sp = xls.GetObjectProperties(i, true);
            // Only the top-level object has an anchor tied to sheet cells, so this anchor is the
            // one used for the placement in points.
            resultingClientAnchor = sp.NestedAnchor;

            // nextDivider was an index into the string without its leading backslash, so adding
            // one makes it an index into objectPath. For "\3\1\2" it becomes 2, and the loop reads
            // "1" from positions 3 to 4 and then "2" from positions 5 to 6.
            nextDivider += 1;
            // The loop stops once no character follows the current divider, so a trailing
            // backslash adds no empty segment.
            while (nextDivider + 1 < objectPath.Length)
            {
                int lastNextDivider = nextDivider;

                nextDivider = objectPath.IndexOf("\\", nextDivider + 1, StringComparison.Ordinal);
                if (nextDivider < 0) nextDivider = objectPath.Length;

                int childId;
                if (!int.TryParse(objectPath.Substring(lastNextDivider + 1, nextDivider - lastNextDivider - 1), out childId)) return false;

                // Child ids in the path are zero based, while Children is one based, so id 0 maps
                // to Children(1).
                if (childId < 0 || childId >= sp.ChildrenCount) return false;
                sp = sp.Children(childId + 1);

                // Every level must have a child anchor, because its span is what scales the final
                // size.
                if (sp.NestedAnchor == null || sp.NestedAnchor.ChildAnchor == null) return false;
                TChildAnchor childAnchor = sp.NestedAnchor.ChildAnchor;
                // Each span multiplies the running scale, e.g. spans of 0.5 and then 0.4 leave a
                // width factor of 0.2.
                parentShapeScale.Width *= childAnchor.Dx2 - childAnchor.Dx1 ;
                if (parentShapeScale.Width < 0) return false;
                parentShapeScale.Height *= childAnchor.Dy2 - childAnchor.Dy1;
                if (parentShapeScale.Height < 0) return false;
            }


            return true;
        }

        /// <summary>
        /// Starts from a rect at the origin and lets SetChildTransforms grow a copy. The unrotated
        /// rect is still available as the base for the shadow rects.
        /// </summary>
        static private TUIRectangle GetBounds(double height, double width, TShapeProperties sp, double angle)
        {
            TUIRectangle ret = new TUIRectangle(0, 0, width, height);
            TUIRectangle ret2 = ret;
            SetChildTransforms(sp, ret, ref ret2, angle);
            return ret2;
        }

        /// <summary>
        /// Grows bounds to the rotated box of the shape, then adds the rotated box of each shadow.
        /// The result contains everything the shape paints.
        /// </summary>
        static private void SetChildTransforms(TShapeProperties sp, TUIRectangle clipBounds, ref TUIRectangle bounds, double parentAngle)
        {
            TransformBounds(sp, bounds, ref bounds, parentAngle);

            // Two shadows are counted only for the two shadow types that use a second offset; any
            // other type adds a single shadow.
            if (sp.HasShadow())
            {
                int numShadows = 1;
                MailService shadowType = MailService.ShowHelpCmd;
                if (sp.ShapeOptions != null) shadowType = (MailService)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                if (shadowType == MailService.Brightness || shadowType == MailService.NodeFactory) numShadows = 2;

                for (int i = 0; i < numShadows; i++)
                {
                    // Each shadow starts from the unrotated shape rect, not from the rect already
                    // grown by rotation.
                    TUIRectangle shadowBounds = clipBounds;
                    // unit 1 keeps the offsets in points, because the rects here are already in
                    // points before scaling.
                    SiteNameStatic(1, sp, ref shadowBounds, i + 1);
                    // Scale factors from the shadow options can make width or height negative, and
                    // the rect is normalised before the union.
                    shadowBounds.MakePositive();

                    TransformBounds(sp, shadowBounds, ref shadowBounds, parentAngle);
                    bounds = TUIRectangle.Union(shadowBounds, bounds);
                }
            }
        }

        /// <summary>Computes where the top corner of the image should go to be like the client</summary>
        public static void TestNestedNor(TPointF c, double sin, double cos, ref TPointF p)
        {
            // Rotates p about c and returns only the new X: the horizontal distance times cos
            // minus the upward distance times sin. The Y of p is read but left unchanged.
            p.X = c.X + ((p.X - c.X) * cos) - ((c.Y - p.Y) * sin);
        }

        /// <summary>Computes where the top corner of the image should go to be like the client</summary>
        public static void SelectNode(TPointF c, double sin, double cos, ref TPointF p)
        {
            // Gives the new Y of p for the same rotation about c as TestNestedNor. p.X is left
            // unchanged, so the two are applied to different corners.
            p.Y = c.Y - (((p.X - c.X) * sin) + ((c.Y - p.Y) * cos));
        }

        /// <summary>Computes where the top corner of the image should go to be like the client</summary>
        static private void TransformBounds(TShapeProperties sp, TUIRectangle bounds, ref TUIRectangle cBounds, double angle)
        {
            // A zero angle leaves cBounds exactly as passed in.
            if (angle == 0) return;

            // The angle is negated before use, so this rotation runs opposite to the angle stored
            // on the shape.
            double a = -angle;
            while (a < 0) a += 360;
            a %= 360;

            // Within a quadrant, two opposite corners hold the X extremes and the other two hold
            // the Y extremes. For angles from 90 to 180 and from 270 up to 360 the diagonals
            // exchange roles.
            bool keepCorners = a < 90 || (a > 180 && a < 270);

            TPointF bottomRight = new TPointF(cBounds.Right, cBounds.Bottom);
            TPointF topLeft = new TPointF(cBounds.Left, cBounds.Top);
            TPointF topRight = new TPointF(cBounds.Right, cBounds.Top);
            TPointF bottomLeft = new TPointF(cBounds.Left, cBounds.Bottom);

            // The swap lets the X formula always run on the pair holding the horizontal extremes
            // and the Y formula on the other pair. For example, between 90° and 180° the X
            // extremes come from the original top-right and bottom-left corners.
            if (!keepCorners)
            {
                TPointF t;
                t = bottomRight; bottomRight = topRight; topRight = t;
                t = topLeft; topLeft = bottomLeft; bottomLeft = t;
            }

            // Rotation is about the centre of bounds, which may differ from cBounds; for a shadow
            // both are the shadow rect.
            TPointF rotationCenter = new TPointF((bounds.Left + bounds.Right) / 2, (bounds.Top + bounds.Bottom) / 2);
            double arad = (a * Math.PI) / 180;
            double cosa = Math.Cos(arad);
            double sina = Math.Sin(arad);

            TestNestedNor(rotationCenter, sina, cosa, ref bottomRight);
            TestNestedNor(rotationCenter, sina, cosa, ref topLeft);
            SelectNode(rotationCenter, sina, cosa, ref topRight);
            SelectNode(rotationCenter, sina, cosa, ref bottomLeft);

            // Only four scalar results are needed to build the axis-aligned box: two X values and
            // two Y values.
            cBounds = TUIRectangle.FromLTRB(Math.Min(bottomRight.X, topLeft.X), Math.Min(topRight.Y, bottomLeft.Y), Math.Max(bottomRight.X, topLeft.X), Math.Max(topRight.Y, bottomLeft.Y));
        }

        /// <summary>
        /// Moves and scales r to where the shadow is drawn. unit converts points into the caller's
        /// units, with 1 meaning points and baseScale meaning canvas units. numShadows selects the
        /// first or second shadow.
        /// </summary>
        internal static void SiteNameStatic(double unit, TShapeProperties sp, ref TUIRectangle r, int numShadows)
        {
            int offsetX;
            int offsetY;

            // Newer effect-based shadows take priority and use their direction, distance and
            // scaling; the legacy shadow options are then ignored.
            if (sp.ShapeEffects != null && sp.ShapeEffects.HasOuterShadowEffect())
            {
                double direction = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Direction;
                // The distance is divided by 12700 to get points, e.g. 38100 gives 3 pt, which at
                // 45° moves the rect about 2.12 pt right and 2.12 pt down.
                double distance = sp.ShapeEffects.Properties.EffectLst.OuterShadow.Distance / 12700.0;

                double scalingX = sp.ShapeEffects.Properties.EffectLst.OuterShadow.HorizontalScalingFactor;
                double scalingY = sp.ShapeEffects.Properties.EffectLst.OuterShadow.VerticalScalingFactor;

                // Part of the scaling term shifts the rect by half the size lost, e.g. width 100
                // with a factor of 0.8 shifts right by 10 so the scaled shadow stays centred.
                r.X += Math.Cos(direction * Math.PI / 180) * distance * unit + (1 - scalingX) * r.Width / 2;
                r.Y += Math.Sin(direction * Math.PI / 180) * distance * unit + (1 - scalingY) * r.Height / 2;

                r.Width *= scalingX;
                r.Height *= scalingY;
                return;
            }

            // The legacy path reads ShapeOptions without a null test; SetChildTransforms and
            // NativePath only reach it for shapes with a shadow.
            offsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetX, 25400 /* 2 pt, Excel default in 2007 */);
            offsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowOffsetY, 25400 /* 2 pt, Excel default in 2007 */);

            // The second shadow defaults to the mirror of the first, e.g. offsets (2 pt, 2 pt)
            // give (-2 pt, -2 pt) unless their own options are set.
            if (numShadows == 2)
            {
                if ((MailService)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0) == MailService.Brightness || (MailService)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0) == MailService.NodeFactory)
                {
                    offsetX = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetX, -offsetX);
                    offsetY = (int)sp.ShapeOptions.AsSignedLong(TShapeOption.shadowSecondOffsetY, -offsetY);
                }
            }

            // This shadow type scales the shadow, and its origins decide whether the scaled shadow
            // stays pinned at the top-left or moves.
            if ((MailService)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0) == MailService.LatestElement)
            {
                double factorX = sp.ShapeOptions.As1616(TShapeOption.shadowScaleXToX, 1);
                double actualFactorX = factorX;

                double factorY = sp.ShapeOptions.As1616(TShapeOption.shadowScaleYToY, 1);
                double actualFactorY = factorY;

                double originX = sp.ShapeOptions.As1616(TShapeOption.shadowOriginX, 0);
                double originY = sp.ShapeOptions.As1616(TShapeOption.shadowOriginY, 0);

                // Offsets are converted to points and then to units, e.g. 25400 at unit 1.5 gives
                // 3.
                double dx = ((double)offsetX / 12700) * unit;
                double dy = ((double)offsetY / 12700) * unit;

                // Unless the origin is -0.5, the shadow is shifted by the size it loses; e.g.
                // width 100 with factor 0.5 adds 50, so with a 2 pt offset dx becomes 52.
                if (originX != -.5f)
                {
                    dx += r.Width * (1 - actualFactorX);
                }

                if (originY != -.5f)
                {
                    dy += r.Height * (1 - actualFactorY);
                }

                r.X += dx;
                r.Y += dy;

                r.Width *= actualFactorX;
                r.Height *= actualFactorY;
            }
            else
            {
                // Plain shadows are only translated, keeping the shape's size.
                r.X += (((double)offsetX) / 12700) * unit;
                r.Y += (((double)offsetY) / 12700) * unit;
            }
        }

        /// <summary>
        /// Draws every shape in the list for one sheet range. bounds and cBounds are the parent
        /// rects, picked per shape depending on whether it has a child anchor. shadow lets
        /// non-printing shapes through, and forceDrawing chooses between the comment and
        /// non-comment groups, so callers run it twice.
        /// </summary>
        public void NativePath(IEmbeddedObjects xls, EvalCollection shapes, TXlsCellRange sr, TUIRectangle bounds, TUIRectangle cBounds, bool shadow, bool forceDrawing)
        {
            // Hiding images suppresses every shape here, including comments and controls.
            if ((printObjects & THidePrintObjects.Images) != 0) return;
            // GrandChildInt is the shape count; indexing here is zero based, while FirstQpcValue
            // carries the index the shape helpers use.
            for (int i = 0; i < shapes.GrandChildInt; i++)
            {
                TShapeProperties sp = shapes[i];
                int shapeIndex = sp.FirstQpcValue;

                // Shapes carrying a child anchor are placed inside bounds; the others use cBounds.
                TUIRectangle aspectRatioTransform = sp.Optimization != null ? bounds : cBounds;
                if ((sp.Print || shadow) && sp.Visible && ExecuteCallback(sp, forceDrawing))
                {
                    // The content tag wraps all passes of the shape, and TagContentEnd after the
                    // main pass closes it.
                    Graphics.TagContentBegin(GetItemType(sp.ObjectType), sp.GetAlternateText());
                    bool saved = false;
                    bool savedShadow = false;
                    try
                    {
                        // One draw-state object is shared by the shadow passes. Each pass mutates
                        // it, and SaveState may switch its mode to the excluded-draw value when a
                        // shadow is obscured.
                        AnnotationList sl = new AnnotationList(RefSym.PtrType, 1);
                        // The first pass uses Exclude clipping and an unshifted rect. Any graphics
                        // state it saves stays active during the shadow passes and is restored
                        // once in the finally block.
                        SaveState(xls, shapeIndex, sp, sr, aspectRatioTransform, sl, TClippingStyle.Exclude, TUIRectangle.Empty, false, ref saved, shadow, false);
                        sl.VanityUriSsl = RefSym.HttpMethod;

                        MailService shadowType = MailService.ShowHelpCmd;
                        if (sp.ShapeOptions != null) shadowType = (MailService)sp.ShapeOptions.AsLong(TShapeOption.shadowType, 0);
                        // For two-shadow types the second shadow is drawn first, so the first
                        // shadow paints over it.
                        if (shadowType == MailService.Brightness || shadowType == MailService.NodeFactory)
                        {
                            sl.FaultBlock = 2;
                            SaveState(xls, shapeIndex, sp, sr, aspectRatioTransform, sl, TClippingStyle.None, TUIRectangle.Empty, false, ref savedShadow, shadow, false);
                        }

                        // FaultBlock is passed to SiteNameStatic as the shadow number and picks
                        // the first offsets.
                        sl.FaultBlock = 1;
                        SaveState(xls, shapeIndex, sp, sr, aspectRatioTransform, sl, TClippingStyle.None, TUIRectangle.Empty, false, ref savedShadow, shadow, false);
                    }
                    finally
                    {
                        // Only the first pass sets saved. savedShadow is passed to the
                        // None-clipping passes, but SaveState only saves state when clipping is
                        // not None.
                        if (saved) Graphics.RestoreState();
                    }

                    bool drawLinks = (printObjects & THidePrintObjects.Hyperlynks) == 0;
                    // The main pass uses a new state in the GlobalIgnore mode, which is the only
                    // mode in which SaveState places comments, adds links and draws text.
                    SaveState(xls, shapeIndex, sp, sr, aspectRatioTransform, new AnnotationList(RefSym.GlobalIgnore, 1), TClippingStyle.None, TUIRectangle.Empty, false, ref savedShadow, shadow, drawLinks);

                    Graphics.TagContentEnd();
                }
            }
        }

        /// <summary>
        /// Splits the shapes so that one NativePath call draws them with forceDrawing false and a
        /// second with true. Non-comments draw only when forceDrawing is false. Comments draw only
        /// when forceDrawing is true and the workbook prints comments as displayed.
        /// </summary>
        private bool ExecuteCallback(TShapeProperties sp, bool forceDrawing)
        {
            if (sp.ObjectType != TObjectType.Comment) return !forceDrawing;

            if (!forceDrawing) return false;
            if (excelFile.PrintComments != TPrintComments.AsDisplayed) return false;

            return true;
        }

        /// <summary>
        /// Picks the content tag kind: charts get their own value and every other object type
        /// shares one.
        /// </summary>
        private UpdateResult GetItemType(TObjectType objectType)
        {
            switch (objectType)
            {
                case TObjectType.Chart:
                    return UpdateResult.ReadAsInt32;

                default:
                    return UpdateResult.Isrestrict;
            }
        }

        /// <summary>
        /// Computes the unrotated-then-swapped drawing rect of a top-level shape. It returns false
        /// when a sheet-anchored shape lies wholly outside the range sr.
        /// </summary>
        private bool PostUser(TClientAnchor fromAnchor, TChildAnchor toAnchor, TXlsCellRange sr, TUIRectangle clipRect, double angle, out TUIRectangle bounds)
        {
            bounds = TUIRectangle.Empty;
            // Shapes inside a chart are placed relative to clipRect instead of cells.
            if (fromAnchor.ChartCoords)
            {
                if (toAnchor != null)
                {
                    // The child anchor values are used as fractions of clipRect, e.g. Dx1 0.25 on
                    // a 400 pt wide clip starts at Left + 100.
                    bounds = TUIRectangle.FromLTRB(clipRect.Left + clipRect.Width * toAnchor.Dx1, clipRect.Top + clipRect.Height * toAnchor.Dy1, clipRect.Left + clipRect.Width * toAnchor.Dx2, clipRect.Top + clipRect.Height * toAnchor.Dy2);
                }
                else
                {
                    // Without a child anchor, the cell fields are read as parts of 4000, e.g. Col1
                    // 1000 on a 400 pt wide clip starts at Left + 100.
                    bounds = TUIRectangle.FromLTRB(clipRect.Left + clipRect.Width * fromAnchor.Col1/4000, clipRect.Top + clipRect.Height * fromAnchor.Row1/4000, clipRect.Left + clipRect.Width * fromAnchor.Col2 / 4000, clipRect.Top + clipRect.Height * fromAnchor.Row2 / 4000);
                }
            }
            else
            {
                // A shape starting after the range, or ending before it, is not visible in this
                // range and is skipped.
                if (fromAnchor.Col1 > sr.Right || fromAnchor.Row1 > sr.Bottom) return false;
                if (fromAnchor.Col2 < sr.Left || fromAnchor.Row2 < sr.Top) return false;

                // Cell coordinates are mapped to canvas units by the sheet zoom state.
                bounds = sheetZoomState.TestFormatJ(sr, clipRect, fromAnchor);
            }

            // The child-rect step is applied to both branches before the quarter-turn swap.
            bounds = fromAnchor.CalcChildRect(bounds);
            TransformBounds(ref bounds, angle);

            return true;
        }

        /// <summary>
        /// Gathers placement data for a shape: its bounds, its signed rotation, whether it was
        /// placed at all, and whether a rotation or flip transform must be applied. Children of a
        /// transformed group are placed from the group rect instead of from sheet cells.
        /// </summary>
        private void AddressFrom(TXlsCellRange sr, TUIRectangle clipRect, TShapeProperties sp, TUIRectangle aspectRatioTransform, bool accumulatedTransformed, out TUIRectangle bounds, out double angle, out bool processBounds, out bool hasRotation, out bool hasFlip)
        {
            hasRotation = false;
            hasFlip = false;
            bounds = TUIRectangle.Empty;
            angle = 0;
            if (sp.ShapeOptions != null)
            {
                angle = sp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                // Rotation is negated for a single flip, as in FatalException, so both places
                // agree on direction.
                if (sp.FlipH ^ sp.FlipV) angle = -angle;
            }

            processBounds = false;
            if (sp.Anchor != null)
            {
                // Inside a placed group no range test is done, so a child is always placed
                // relative to the group rect.
                if (accumulatedTransformed)
                {
                    processBounds = true;
                    bounds = aspectRatioTransform;
                    bounds = sp.Anchor.CalcChildRect(bounds);
                    TransformBounds(ref bounds, angle);
                }
                else
                {
                    // Shapes without an anchor keep processBounds false, so SaveState draws
                    // nothing for them but still visits their children.
                    processBounds = PostUser(sp.Anchor, sp.Optimization, sr, clipRect, angle, out bounds);
                }
            }
            // Rotation and flip flags are only set for placed shapes, so no transform is pushed
            // for shapes that are not drawn.
            if (processBounds)
            {
                if (angle != 0)
                {
                    hasRotation = true;
                }
                if (sp.FlipH || sp.FlipV) hasFlip = true;
            }
        }

        /// <summary>
        /// Pushes a transform that rotates by -angle about the rect's centre and then mirrors for
        /// the flips. Callers must call ResetTransform afterwards; SaveState does so in finally
        /// blocks.
        /// </summary>
        private void SetOffset(TUIRectangle cBounds, double angle, bool flipH, bool flipV)
        {
            Graphics.SaveTransform();
            
            double centerX = (cBounds.Left + cBounds.Right) / 2;
            double centerY = (cBounds.Top + cBounds.Bottom) / 2;

            if (angle != 0) Graphics.Rotate(centerX, centerY, -angle);
            if (flipH)
            {
                if (flipV) Graphics.Scale(centerX, centerY, -1, -1);
                else Graphics.Scale(centerX, centerY, -1, 1);
            } 
            else
            {
                if (flipV) Graphics.Scale(centerX, centerY, 1, -1);
            }
        }

        /// <summary>
        /// Maps the four corners through the current transform and returns their axis-aligned
        /// bounding box, so a rotated shape's link area covers the whole rotated shape in device
        /// coordinates.
        /// </summary>
        static private TUIRectangle RectFromTransformedPath(TUIRectangle r, IFlxGraphics graphics)
        {
            TPointF p1 = graphics.Transform(new TPointF(r.Left, r.Top));
            TPointF p2 = graphics.Transform(new TPointF(r.Right, r.Top));
            TPointF p3 = graphics.Transform(new TPointF(r.Left, r.Bottom));
            TPointF p4 = graphics.Transform(new TPointF(r.Right, r.Bottom));

            double left = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double right = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            double top = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double bottom = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Draws one shape for one pass and recurses into its children. drawState selects the pass:
        /// GlobalIgnore for the main pass, another value for shadow passes. parentBounds and
        /// parentTransformed carry a group's rect down to its children. saved reports whether
        /// graphics state was pushed, so the caller can restore it.
        /// </summary>
        private void SaveState(IEmbeddedObjects xls, int shapeIndex, TShapeProperties sp, TXlsCellRange sr, TUIRectangle clipRect, AnnotationList drawState, TClippingStyle clippingStyle, TUIRectangle parentBounds, bool parentTransformed, ref bool saved, bool shadow, bool drawLinks)
        {
            TUIRectangle cBounds = new TUIRectangle(0, 0, 0, 0);
            TUIRectangle textBounds;
            bool processBounds = false;
            double angle = 0;
            bool hasRotation = false;
            bool hasFlip = false;
            bool mustDraw = true;

            // Shadow passes skip placement for shapes without a shadow, so such shapes draw
            // nothing there; their children are still visited.
            if (drawState.VanityUriSsl == RefSym.GlobalIgnore || sp.HasShadow())
            {
                AddressFrom(sr, clipRect, sp, parentBounds, parentTransformed, out cBounds, out angle, out processBounds, out hasRotation, out hasFlip);
            }

            // In shadow passes, None clipping moves the rect to the shadow position. Exclude
            // clipping keeps the shape's own rect and draws nothing unless the shadow is obscured.
            if (processBounds && drawState.VanityUriSsl != RefSym.GlobalIgnore)
            {
                if (clippingStyle == TClippingStyle.None)
                {
                    SiteNameStatic(baseScale, sp, ref cBounds, drawState.FaultBlock);
                }

                // An obscured shadow switches the shared state to the excluded-draw mode and keeps
                // mustDraw true. The change carries over to later children and siblings in this
                // pass.
                if (sp.ShapeOptions != null && IsShadowObscured(sp))
                {
                    drawState.VanityUriSsl = RefSym.PtrType;
                }
                else
                {
                    mustDraw = clippingStyle == TClippingStyle.None;
                }
            }

            // The transform is pushed before drawing and before the children, so they rotate with
            // the shape; the finally block removes it.
            if (hasRotation) SetOffset(cBounds, angle, false, false);

            // Text defaults to the shape rect; drawing helpers replace it with their own text
            // area.
            textBounds = cBounds;
            try
            {
                if (processBounds && mustDraw)
                {
                    // Graphics state is pushed at most once per pass, on the first drawn shape,
                    // and NativePath restores it.
                    if (!saved && clippingStyle != TClippingStyle.None)
                    {
                        saved = true;
                        Graphics.SaveState();
                    }

                    // Shape types in the text-effect range get their own extra drawing step, and
                    // ReportError skips them.
                    if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown)
                    {
                        new DictionaryKey(Graphics, excelFile, sp, drawState, cBounds, clipRect, baseScale, clippingStyle, hasRootClass, optimizeForPrintQuality, printBlackAndWhite).Substitute7();
                    }

                    // Shapes with a value in AccessorRemove are drawn by TypeInfoSpecs, except
                    // pictures and host controls. Every other shape goes through the type
                    // dispatch.
                    if (sp.ShapeType != TShapeType.PictureFrame && sp.ShapeType != TShapeType.HostControl && sp.AccessorRemove != null)
                    {
                        textBounds = new TypeInfoSpecs(Graphics, excelFile, sp, drawState, cBounds, clipRect, baseScale, clippingStyle, hasRootClass, optimizeForPrintQuality, printBlackAndWhite).IsPrivate();
                    }
                    else
                    {
                        DrawShape(xls, shapeIndex, sp, drawState, clippingStyle, shadow, sr, clipRect, ref cBounds, ref textBounds);
                    }

                    // Links are added only in the main pass, and only when the caller allows them.
                    if (drawLinks && drawState.VanityUriSsl == RefSym.GlobalIgnore)
                    {
                        THyperLink link = (THyperLink)sp.ShapeOptions.AsHyperLink(excelFile, TShapeOption.pihlShape, (TDrawingHyperlink)null);
                        if (link != null)
                        {
                            // The link rect is taken after the shape's rotation is applied, so it
                            // bounds the rotated shape on the page.
                            TUIRectangle linkRect = RectFromTransformedPath(cBounds, Graphics);
                            // Links into the same workbook are not emitted, and neither are links
                            // without a URL.
                            if (link.LinkType != THyperLinkType.CurrentWorkbook && link.FullUrl != null && link.FullUrl.Length > 0)
                            {
                                Graphics.AddHyperlink(linkRect.X, linkRect.Y, linkRect.Width, linkRect.Height, link.FullUrl, link.Hint);
                            }
                        }
                    }
                }

                // Group children are drawn after the group's own shape, so they paint on top of
                // it.
                if (sp.ChildrenCount > 0)
                {
                    TUIRectangle groupBounds;
                    bool groupProcessBounds = false;
                    double groupAngle = 0;
                    bool groupRotated = false;
                    bool groupFlipped = false;
                    try
                    {
                        // Children(1) only provides the group's placement and transform; the loop
                        // below starts at 2, so it is never drawn.
                        if (sp.ChildrenCount > 1 && sp.Children(1).ShapeType == TShapeType.NotPrimitive)
                        {
                            AddressFrom(sr, clipRect, sp.Children(1), parentBounds, parentTransformed, out groupBounds, out groupAngle, out groupProcessBounds, out groupRotated, out groupFlipped);
                            if (groupRotated || groupFlipped)
                            {
                                SetOffset(groupBounds, groupAngle, sp.Children(1).FlipH, sp.Children(1).FlipV);
                            }
                            // These new values reach only the recursive calls; the group's own
                            // text and transform use the values computed before.
                            parentBounds = groupBounds;
                            parentTransformed = true;
                        }

                        for (int i = 2; i <= sp.ChildrenCount; i++)
                        {
                            TShapeProperties child = sp.Children(i);
                            SaveState(xls, shapeIndex, child, sr, clipRect, drawState, clippingStyle, parentBounds, parentTransformed, ref saved, shadow, drawLinks);
                        }
                    }
                    finally
                    {
                        // The group transform is removed even when a child throws, before the
                        // shape's own rotation is reset.
                        if (groupRotated || groupFlipped) Graphics.ResetTransform();
                    }
                }

                // Text that rotates with the shape is drawn while the rotation transform is still
                // active; otherwise it is drawn after the reset, upright in the unrotated rect.
                if (processBounds && drawState.VanityUriSsl == RefSym.GlobalIgnore && sp.RotateTextWithShape)
                {
                    ReportError(sp, textBounds);
                }
            }
            finally
            {
                if (hasRotation) Graphics.ResetTransform();
            }

            if (processBounds && drawState.VanityUriSsl == RefSym.GlobalIgnore && !sp.RotateTextWithShape)
            {
                ReportError(sp, textBounds);
            }
        }

        /// <summary>
        /// Reads the obscured-shadow flag; callers check that ShapeOptions is non-null first.
        /// </summary>
        private bool IsShadowObscured(TShapeProperties sp)
        {
            return sp.ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 0);
        }

        /// <summary>
        /// Builds the shape helper on the sheet clip rather than the passed clipRect, then tries
        /// the basic types and falls back to the rest.
        /// </summary>
        private void DrawShape(IEmbeddedObjects xls, int shapeIndex, TShapeProperties sp, AnnotationList drawState, TClippingStyle clippingStyle, bool shadow, TXlsCellRange sr, TUIRectangle clipRect, ref TUIRectangle cBounds, ref TUIRectangle textBounds)
        {
            AutoHideBox shape = new AutoHideBox(Graphics, excelFile, sp, drawState, cBounds, sheetClipRect, baseScale, clippingStyle, hasRootClass, optimizeForPrintQuality, printBlackAndWhite);
            // DrawBasicShape returns false only for types it does not list, so every shape goes
            // through exactly one of the two switches.
            if (DrawBasicShape(xls, shape, shapeIndex, shadow, sr, clipRect, ref textBounds)) return;
            DrawOtherShape(xls, shape, shapeIndex, shadow, ref textBounds);
        }

        /// <summary>
        /// Each listed shape type maps to one AutoHideBox drawing method, and its returned rect
        /// becomes the text area. Numeric arguments are passed to those methods as they stand.
        /// </summary>
        private bool DrawBasicShape(IEmbeddedObjects xls, AutoHideBox shape, int shapeIndex, bool shadow, TXlsCellRange sr, TUIRectangle clipRect, ref TUIRectangle textBounds)
        {
            // IsDocumentType holds the shape type of the wrapped shape.
            switch (shape.IsDocumentType)
            {
                case TShapeType.PictureFrame:
                    // Pictures and the rectangle family leave textBounds as SaveState set it.
                    shape.ReadForType(xls, shapeIndex, true);
                    break;

                case TShapeType.Rectangle:
                case TShapeType.FlowChartProcess:
                case TShapeType.TextBox:
                    shape.SafeConvert();
                    // Comment boxes are rectangles, so they are positioned next to their cell
                    // after the rectangle is drawn.
                    if (shape.OpenNoRecall != null && shape.OpenNoRecall.ObjectType == TObjectType.Comment)
                    {
                        PlaceComment(sr, clipRect, shape);
                    }
                    break;

                case TShapeType.RoundRectangle:
                case TShapeType.FlowChartAlternateProcess:
                    textBounds = shape.ReadFileLines();
                    break;

                case TShapeType.Ellipse:
                case TShapeType.FlowChartConnector:
                    textBounds = shape.ExitAppDomain();
                    break;

                case TShapeType.IsocelesTriangle:
                case TShapeType.FlowChartExtract:
                    textBounds = shape.Compress();
                    break;

                case TShapeType.RightTriangle:
                    textBounds = shape.TestOrderBy();
                    break;

                case TShapeType.Line:
                case TShapeType.StraightConnector1:
                    textBounds = shape.GetMSUserAsync();
                    break;

                case TShapeType.Diamond:
                case TShapeType.FlowChartDecision:
                    textBounds = shape.TestQtz259();
                    break;

                case TShapeType.Parallelogram:
                    textBounds = shape.ToRegex(5400);
                    break;

                case TShapeType.FlowChartInputOutput:
                    textBounds = shape.ToRegex(4320);
                    break;

                case TShapeType.Trapezoid:
                    textBounds = shape.UpdateVisible(5400, false);
                    break;

                case TShapeType.FlowChartManualOperation:
                    textBounds = shape.UpdateVisible(4320, false);
                    break;

                case TShapeType.Octagon:
                    textBounds = shape.AddWarningOnly();
                    break;

                case TShapeType.Hexagon:
                    textBounds = shape.GetPeopleAsync(5400);
                    break;

                case TShapeType.FlowChartPreparation:
                    textBounds = shape.GetPeopleAsync(4320);
                    break;

                case TShapeType.Pentagon:
                    textBounds = shape.CreateIntent();
                    break;

                case TShapeType.Plus:
                    textBounds = shape.LessThanTest();
                    break;

                case TShapeType.Can:
                    textBounds = shape.IfHead(true);
                    break;

                case TShapeType.FlowChartMagneticDisk:
                    textBounds = shape.IfHead(false);
                    break;

                case TShapeType.Cube:
                    textBounds = shape.Remove();
                    break;

                case TShapeType.Bevel:
                    textBounds = shape.DoesNotMatch();
                    break;

                case TShapeType.FoldedCorner:
                    textBounds = shape.RemoveEffect();
                    break;

                case TShapeType.SmileyFace:
                    textBounds = shape.ParseAliases();
                    break;

                case TShapeType.Donut:
                    textBounds = shape.MinimumMaximum();
                    break;

                case TShapeType.NoSmoking:
                    textBounds = shape.CopySizeFrom();
                    break;

                case TShapeType.Heart:
                    textBounds = shape.AddFile();
                    break;

                case TShapeType.LightningBolt:
                    textBounds = shape.DoExecuteAsGet();
                    break;

                case TShapeType.Sun:
                    textBounds = shape.Compound();
                    break;

                case TShapeType.Moon:
                    textBounds = shape.RegisterLocal();
                    break;

                case TShapeType.Arc:
                    textBounds = shape.GetNextState();
                    break;

                case TShapeType.BracketPair:
                    textBounds = shape.ReadFileLines();
                    break;

                case TShapeType.Plaque:
                    textBounds = shape.TrySetValue2();
                    break;

                // Unlisted types fall through to DrawOtherShape.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Places a comment box using the cell stored for its id; it does nothing outside the main
        /// pass, for an unknown id or when the zoom state gives no origin.
        /// </summary>
        private void PlaceComment(TXlsCellRange sr, TUIRectangle clipRect, AutoHideBox shape)
        {
            // Shadow passes draw the comment shape without placing it.
            if (shape.SZARRAY.VanityUriSsl != RefSym.GlobalIgnore) return;

            NullAstNode comment;
            if (commentItems == null || !commentItems.TryGetValue(shape.OpenNoRecall.ProcedureName, out comment)) return;

            TPointF? commentOrigin = sheetZoomState.PathForView(sr, clipRect, comment.ZoneNumeric, comment.HasXOffset);
            // A null origin makes the method return without placing the box.
            if (!commentOrigin.HasValue) return;

            shape.ReadSemantics(clipRect, commentOrigin.Value);
        }

        /// <summary>
        /// Second half of the type dispatch; any type not listed here is still drawn by the default
        /// branch.
        /// </summary>
        private void DrawOtherShape(IEmbeddedObjects xls, AutoHideBox shape, int shapeIndex, bool shadow, ref TUIRectangle textBounds)
        {
            switch (shape.IsDocumentType)
            {
                case TShapeType.WedgeRectCallout:
                    textBounds = shape.ShouldBeTrue(false);
                    return;

                case TShapeType.WedgeRRectCallout:
                    textBounds = shape.ShouldBeTrue(true);
                    return;

                case TShapeType.WedgeEllipseCallout:
                    textBounds = shape.ExitAppDomain();
                    return;

                case TShapeType.Arrow:
                    textBounds = shape.TestFindOne(false);
                    return;

                case TShapeType.LeftArrow:
                    textBounds = shape.TestFindOne(true);
                    return;

                case TShapeType.UpArrow:
                    textBounds = shape.AddAssembly(true);
                    return;

                case TShapeType.DownArrow:
                    textBounds = shape.AddAssembly(false);
                    return;

                case TShapeType.LeftRightArrow:
                    textBounds = shape.GetNextSmaller();
                    return;

                case TShapeType.UpDownArrow:
                    textBounds = shape.AssertJObject();
                    return;

                case TShapeType.QuadArrow:
                case TShapeType.QuadArrowCallout:
                    textBounds = shape.ApiAsync();
                    return;

                case TShapeType.NotchedRightArrow:
                    textBounds = shape.GetFolder();
                    return;

                case TShapeType.StripedRightArrow:
                    textBounds = shape.CreateRule();
                    return;

                case TShapeType.HomePlate:
                    textBounds = shape.LogInternal();
                    return;

                case TShapeType.Chevron:
                    textBounds = shape.ParseFalse();
                    return;

                case TShapeType.Seal4:
                    textBounds = shape.TestWriteByte(1, 8000);
                    return;

                case TShapeType.Seal8:
                    textBounds = shape.TestWriteByte(2, 2800);
                    return;

                case TShapeType.Seal16:
                    textBounds = shape.TestWriteByte(4, 2800);
                    return;

                case TShapeType.Seal24:
                    textBounds = shape.TestWriteByte(6, 2800);
                    return;

                case TShapeType.Seal32:
                    textBounds = shape.TestWriteByte(8, 2800);
                    return;

                case TShapeType.Star:
                    textBounds = shape.LoadGuidStream();
                    return;

                case TShapeType.IrregularSeal1:
                    textBounds = shape.ResolveDbPath();
                    return;

                case TShapeType.IrregularSeal2:
                    textBounds = shape.BlockCopyChars();
                    return;

                case TShapeType.FlowChartTerminator:
                    textBounds = shape.GetTeamMembers();
                    return;

                case TShapeType.FlowChartManualInput:
                    textBounds = shape.InitKeyAsync();
                    return;

                case TShapeType.FlowChartPunchedCard:
                    textBounds = shape.ToEventInfo();
                    return;

                case TShapeType.FlowChartSummingJunction:
                    textBounds = shape.CastNegation();
                    return;

                case TShapeType.FlowChartOr:
                    textBounds = shape.AddAssignment();
                    return;

                case TShapeType.FlowChartCollate:
                    textBounds = shape.CreateLayout();
                    return;

                case TShapeType.FlowChartSort:
                    textBounds = shape.PutValue();
                    return;

                case TShapeType.FlowChartMerge:
                    textBounds = shape.Enqueue();
                    return;

                case TShapeType.FlowChartOnlineStorage:
                    textBounds = shape.SetAliases();
                    return;

                case TShapeType.FlowChartDelay:
                    textBounds = shape.GetEpoch();
                    return;

                case TShapeType.FlowChartOffpageConnector:
                    textBounds = shape.DeleteJob();
                    return;

                case TShapeType.FlowChartDisplay:
                    textBounds = shape.OnEndWrite();
                    return;

                case TShapeType.FlowChartPredefinedProcess:
                    textBounds = shape.FillProperties();
                    return;

                case TShapeType.FlowChartInternalStorage:
                    textBounds = shape.GetFullTree();
                    return;

                case TShapeType.HostControl:
                    textBounds = DrawHostControl(xls, shape, shapeIndex, topImageReader, shadow);
                    return;

                // Types unknown to both switches are drawn by one shared method.
                default:
                    textBounds = shape.GetValueFromY();
                    return;
            }
        }

        /// <summary>
        /// Draws form controls and embedded charts by object type and returns the rect their text
        /// should use. The zoom state and the shared reader go to the list-like controls.
        /// </summary>
        private TUIRectangle DrawHostControl(IEmbeddedObjects xls, AutoHideBox shape, int shapeIndex, UshortParser charHolder, bool shadow)
        {
            switch (shape.OpenNoRecall.ObjectType)
            {
                case TObjectType.Chart:
                    // A chart is drawn by re-entering NativePath through CopyFrom, and the shape's
                    // own rect is used for text.
                    CopyFrom(new TokenRole((MINMAXINFO)shape), shapeIndex, charHolder, shadow);
                    return shape.StreamsStream;

                case TObjectType.CheckBox:
                    shape.ReadForType(xls, shapeIndex, false);
                    // Check boxes and option buttons first read their linked data without the flag
                    // the picture path passes.
                    return shape.PrintString(shapeIndex);

                case TObjectType.OptionButton:
                    shape.ReadForType(xls, shapeIndex, false);
                    return shape.SetLength(shapeIndex);

                case TObjectType.GroupBox:
                    return shape.CancelOrder(shapeIndex);

                case TObjectType.Button:
                    return shape.EmptyIsNull();

                case TObjectType.ComboBox:
                    return shape.CanProcess3(shapeIndex, topImageReader, sheetZoomState);

                case TObjectType.ListBox:
                    return shape.GetNullType(shapeIndex, topImageReader, sheetZoomState);

                case TObjectType.Spinner:
                    return shape.GlobalIsAlias(shapeIndex, topImageReader, sheetZoomState);

                case TObjectType.ScrollBar:
                    return shape.PerformHome(shapeIndex, topImageReader, sheetZoomState);

                case TObjectType.Label:
                    TUIRectangle labelBounds = shape.StreamsStream;
                    // Labels get a border of 2 pt scaled, e.g. baseScale 1.5 adds 3 to both width
                    // and height.
                    double border = 2 * baseScale;
                    return new TUIRectangle(labelBounds.Left, labelBounds.Top, labelBounds.Width + border, labelBounds.Height + border);

                default:
                    shape.ReadForType(xls, shapeIndex, true);
                    return shape.StreamsStream;
            }
        }

        /// <summary>
        /// Draws a chart's own drawing objects inside the chart shape's rect. The chart is skipped
        /// when it is missing or has no series.
        /// </summary>
        public void CopyFrom(TokenRole chartShape, int sheetIndex, UshortParser charHolder, bool shadow)
        {
            ExcelChart chart = chartShape.ThisCall.GetChart(sheetIndex, chartShape.OpenNoRecall.ObjectPathAbsolute);
            if (chart == null || chart.SeriesCount == 0) return;

            // Prepares the chart shape with the chart data before any of the chart's objects are
            // drawn.
            chartShape.AddressOf(chart, charHolder);

            EvalCollection chartShapes = new EvalCollection();
            for (int i = 1; i <= chart.ObjectCount; i++)
            {
                TShapeProperties sp = chart.GetObjectProperties(i, true);
                // Chart objects are numbered from 1, and that number becomes the index the helpers
                // use.
                sp.FirstQpcValue = i;
                chartShapes.CompleteNonRaw(sp);
            }

            if (chartShapes.GrandChildInt > 0)
            {
                // The 1x1 range is a placeholder, because chart shapes use chart coordinates and
                // skip the range test. forceDrawing false draws non-comment objects only.
                NativePath(chart, chartShapes, new TXlsCellRange(1, 1, 1, 1), chartShape.StreamsStream, chartShape.HandleInvite(), shadow, false);
            }
        }

        /// <summary>
        /// Draws the text of a shape inside the given rectangle.
        /// </summary>
        internal void ReportError(TShapeProperties sp, TUIRectangle rect)
        {
            // Comments are still drawn with empty shape text because their text comes from the
            // comment map.
            if ((sp.Text == null || sp.Text.Length == 0) && sp.ObjectType != TObjectType.Comment) return;
            // Text-effect shapes draw their text as part of their shape, so it is not drawn again
            // here.
            if (sp.ShapeType >= TShapeType.TextPlainText && sp.ShapeType <= TShapeType.TextCanDown) return;

             // The state push is matched in the finally block, which also covers the early return
             // for empty text.
             Graphics.SaveState();
            try
            {
                // Margins are divided by 12700 to get points and then scaled, e.g. the left
                // default 91440 gives 7.2 pt and the top default 45720 gives 3.6 pt.
                double topMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextTop, 45720 /* 0.05" */) / 12700.0 * baseScale;
                double leftMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextLeft, 91440 /* 0.1" */) / 12700.0 * baseScale;
                double rightMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dxTextRight, 91440 /* 0.1" */) / 12700.0 * baseScale;
                double bottomMargin = sp.ShapeOptions.AsSignedLong(TShapeOption.dyTextBottom, 45720 /* 0.05" */) / 12700.0 * baseScale;


                // With this flag the option margins are replaced by fixed values that are not
                // multiplied by baseScale.
                if (sp.ShapeOptions.AsBool(TShapeOption.fFitTextToShape, false, 3))
                {
                    if (sp.ObjectType == TObjectType.Button)
                    {
                        leftMargin = 3.60;
                        topMargin = 3.60;
                        rightMargin = 3.60;
                        bottomMargin = 3.60;
                    }
                    else
                    {
                        leftMargin = 1.44;
                        topMargin = 1.8;
                        rightMargin = 0;
                        bottomMargin = 0;
                    }
                }

                // Margins shrink the text area; margins wider than the shape give a negative
                // width.
                TUIRectangle clipRect = new TUIRectangle(rect.Left + leftMargin, rect.Top + topMargin, rect.Width - leftMargin - rightMargin, rect.Height - topMargin - bottomMargin);
                // Check boxes, option buttons and group boxes keep their text on one line.
                bool wordWrap = sp.ObjectType != TObjectType.CheckBox && sp.ObjectType != TObjectType.OptionButton && !(sp.ObjectType == TObjectType.GroupBox);

                THFlxAlignment hAlignment = THFlxAlignment.left;
                TVFlxAlignment vAlignment = TVFlxAlignment.top;

                GrandChild horizAlignment = GrandChild.ErrorMessage;
                RepositoryStub vertAlignment = RepositoryStub.Fiber;
                // Bits 4–6 hold vertical alignment, e.g. TextFlags 0x24 gives (0x20)>>4 = 2, which
                // is middle; any value not listed stays top.
                switch ((sp.TextFlags & 0x70) >> 4)
                {
                    case 2: // middle
                        vertAlignment = RepositoryStub.DbLock;
                        vAlignment = TVFlxAlignment.center;
                        break;

                    case 3: //bottom
                        vertAlignment = RepositoryStub.Configurators;
                        vAlignment = TVFlxAlignment.bottom;
                        break;

                    case 4: //justified
                        vertAlignment = RepositoryStub.Fiber;
                        vAlignment = TVFlxAlignment.justify;
                        break;
                }

                // Bits 1–3 hold horizontal alignment, e.g. 0x24 gives (0x04)>>1 = 2, which is
                // centered; unlisted values stay left.
                switch ((sp.TextFlags & 0xE) >> 1)
                {
                    case 2: //centered
                        horizAlignment = GrandChild.Declined;
                        hAlignment = THFlxAlignment.center;
                        break;

                    case 3: //right
                        horizAlignment = GrandChild.NsSymbolPat;
                        hAlignment = THFlxAlignment.right;
                        break;

                    case 4: //justified
                        horizAlignment = GrandChild.ErrorMessage;
                        hAlignment = THFlxAlignment.justify;
                        break;
                }

                double rotationAngle = 0;
                bool vertical = false;
                // Vertical and rotated text are separate: vertical stacks the text, while the
                // rotated cases turn it by ±90°.
                switch (sp.TextRotated)
                {
                    case TTextRotation.Vertical:
                        vertical = true;
                        break;
                    case TTextRotation.Rotated90Degrees:
                        rotationAngle = 90;
                        break;
                    case TTextRotation.RotatedMinus90Degrees:
                        rotationAngle = -90;
                        break;
                }

                TUIColor color = Colors.Black;
                // Without a theme font, text uses Arial at 10 pt, stored in twentieths as 200, in
                // black.
                TFlxFont baseFont = new TFlxFont();
                baseFont.Name = "Arial";
                baseFont.Size20 = 10 * 20;

                // A theme font replaces the font name and colour only for the minor or major
                // scheme; otherwise the defaults stay.
                if (sp.ShapeThemeFont != null)
                {
                    TThemeFontScheme scheme = excelFile.GetThemeNoClone().Elements.FontScheme;
                    TThemeFont font = null;
                    switch (sp.ShapeThemeFont.ThemeScheme)
                    {
                        case TFontScheme.None:
                            font = null;
                            break;
                        case TFontScheme.Minor:
                            font = scheme.MinorFont;
                            break;
                        case TFontScheme.Major:
                            font = scheme.MajorFont;
                            break;
                        default:
                            break;
                    } 
                    if (font != null)
                    {
                        baseFont.Name = font.Latin.TypefaceName(excelFile);
                        color = sp.ShapeThemeFont.ThemeColor.ToColor(excelFile);
                    }

                }

                SimpleJob1 xlsFont = new SimpleJob1(TFlxFontStyles.None);
                // Comment text is looked up by the shape's id in the comment map; other shapes use
                // their own rich text.
                TRichString rText = sp.ObjectType == TObjectType.Comment ? GetCommentText(sp.ProcedureName) : sp.TextAsRichString(excelFile);
                // Returning here, before the tag is opened, leaves no unmatched tag; the finally
                // block still restores the state.
                if (rText == null || rText.IsEmpty) return;

                Graphics.TagContentBegin(UpdateResult.LayoutMask, null);
                // Tabs are widened to spaces before layout.
                TTextAndUnicodeInfo text = new TTextAndUnicodeInfo(AddLeaseAction(rText), TFlxReadingOrder.Context);
                QualifiedType.EveryNSessions(excelFile, Graphics, topImageReader, baseScale, hasRootClass, sheetZoomState, -1, -1, ref clipRect, ref rect, null, true, false, 0, wordWrap, false, hAlignment, vAlignment, rotationAngle, vertical, baseFont, ref color, ref xlsFont, ref horizAlignment, vertAlignment, 0, text, false, true, 0, null, false, false);
                Graphics.TagContentEnd();
            }
            finally
            {
                Graphics.RestoreState();
            }
        }

        private TRichString GetCommentText(int commentID)
        {
            NullAstNode sl;
            if (commentItems == null || !commentItems.TryGetValue(commentID, out sl)) return null;
            return sl.HasCurrent;
        }
    
        /// <summary>
        /// Replaces each tab with eight spaces, so "a\tb" becomes "a        b".
        /// </summary>
        internal static TRichString AddLeaseAction(TRichString rString)
        {
            return rString.Replace("\t", "        ");
        }

        #region public
        /// <summary>
        /// Renders one shape to a bitmap, returning null when it is hidden, unanchored or has no
        /// size. The out values hold the placement computed so far even when no image is made. If
        /// includeOffsetBoundsInImage is false the method stops after computing them, so callers
        /// can get the geometry without drawing.
        /// </summary>
        public static TUIImage AddTask(ExcelFile xls, double desiredResolution, TUISmoothingMode smoothingMode, bool textRenderingHint, TUIInterpolationMode interpolationMode, int sheetIndex, TShapeProperties sp, bool includeOffsetBoundsInImage, TUIColor bkColor, double scale, out TPointF offset, out TUIRectangle clipRect, out TUISize size)
        {
            TShapeProperties shapeProperties = sp;

            offset = TPointF.Empty;
            clipRect = TUIRectangle.Empty;
            size = TUISize.Empty;

            // Comments only render when the workbook shows them as displayed.
            if (shapeProperties.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) return null;

            // A path ending in "\0" names the first child of a group, so the whole group, taken
            // from the path minus its last two characters, is rendered instead.
            if (shapeProperties.ObjectPathAbsolute.Length > 2 && shapeProperties.ObjectPathAbsolute.EndsWith("\\0"))
            {
                shapeProperties = xls.GetObjectProperties(-1, shapeProperties.ObjectPathAbsolute.Substring(0, shapeProperties.ObjectPathAbsolute.Length - 2), true);

            }
            TClientAnchor anchor = shapeProperties.NestedAnchor;
            if (anchor == null) return null;

            EvalCollection shapes = new EvalCollection();
            // The sheet index becomes the index used by the shape helpers for this single-shape
            // list.
            shapeProperties.FirstQpcValue = sheetIndex;
            shapes.CompleteNonRaw(shapeProperties);

            double widthPts;
            double heightPts;
            int width;
            int height;
            double actualLeft;
            double actualTop;
            TUIRectangle bounds;

            if (!FatalException(xls, desiredResolution, scale, shapeProperties, ref offset, ref clipRect, ref size, anchor, out widthPts, out heightPts,
                out bounds, out width, out height, out actualLeft, out actualTop)) return null;

            if (!includeOffsetBoundsInImage) return null;

            // The canvas is sized in whole pixels from FatalException, with the requested
            // background colour.
            using (TUIGraphicsCreator creator = TUIGraphicsCreator.Create(desiredResolution, smoothingMode, textRenderingHint, interpolationMode, bkColor, width, height))
            {
                using (UshortParser charHolder = new UshortParser())
                {
                    IFlxGraphics g = creator.GetCanvas();
                    g.CreateSFormat();
                    try
                    {
                        Type1Point2 sheetState = new Type1Point2(new TUIRectangle(actualLeft, actualTop, widthPts, heightPts), scale);
                        // Passing null comments makes the constructor collect the comment texts
                        // for this export.
                        BenchEngine drawer = new BenchEngine(xls, g, charHolder, scale, THidePrintObjects.None, false, true, sheetState, clipRect, null);
                        // The shape's rect serves as both parent rects. The first call draws
                        // non-comment objects and the second draws comments, so comments land on
                        // top.
                        drawer.NativePath(xls, shapes, TXlsCellRange.FullRange(), bounds, bounds, true, false);
                        drawer.NativePath(xls, shapes, TXlsCellRange.FullRange(), bounds, bounds, true, true);
                    }
                    finally
                    {
                        g.DestroySFormat();
                    }
                }

                return creator.UnlockImage();
            }
        }
        #endregion

        /// <summary>
        /// Writes one shape as SVG to writeStream, or returns it as a string when no stream is
        /// given. With a stream the returned string is empty. Resolution is fixed, and the rules
        /// for hidden or unanchored shapes match AddTask, but a group's first child is not
        /// redirected to the group here.
        /// </summary>
        internal static string TrimGenId(Stream writeStream, ExcelFile xls, int sheetIndex, TShapeProperties sp, TUIColor bkColor, double scale, TSVGExportType svgExportType, string idPrefix, string cssClass, string uriAttribute, IEnumerable<TSVGAttribute> svgAttributes, Encoding encoding, bool optimizeForPrintQuality, out TPointF offset, out TUIRectangle clipRect)
        {
            offset = TPointF.Empty;
            clipRect = TUIRectangle.Empty;
            TUISize size = TUISize.Empty;

            if (sp.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) return null;

            TClientAnchor anchor = sp.NestedAnchor;
            if (anchor == null) return null;

            EvalCollection shapes = new EvalCollection();
            sp.FirstQpcValue = sheetIndex;
            shapes.CompleteNonRaw(sp);

            double widthPts;
            double heightPts;
            int width;
            int height;
            // 90 units per inch sets the SVG canvas size.
            double resolution = 90;
            double actualLeft;
            double actualTop;
            TUIRectangle bounds;

            if (!FatalException(xls, resolution, scale, sp, ref offset, ref clipRect, ref size, anchor, out widthPts, out heightPts,
                out bounds, out width, out height, out actualLeft, out actualTop)) return null;

            StringBuilder sb = new StringBuilder();

            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            if (encoding != null) xmlSettings.Encoding = encoding;
            // Only a full document gets an XML declaration; fragments leave it out so they can be
            // embedded.
            xmlSettings.OmitXmlDeclaration = svgExportType != TSVGExportType.FullDocument;
            XmlWriter tw = writeStream == null ? XmlWriter.Create(sb, xmlSettings) : XmlWriter.Create(writeStream, xmlSettings);
            try
            {
                using (UshortParser charHolder = new UshortParser())
                {
                    if (svgExportType == TSVGExportType.FullDocument)
                    {
                        string effectiveEncoding = encoding == null ? "utf-8" : encoding.WebName;
                        tw.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + effectiveEncoding + "\" standalone = \"no\"");
                    }

                    TraceTarget xmlTarget = new TraceTarget(tw, idPrefix, false);
                    // The SVG root gets the size in points before any shape content is written.
                    xmlTarget.MartAsReadTest(cssClass, uriAttribute, new TUISize(widthPts, heightPts), svgAttributes);

                    xmlTarget.CreateSFormat();
                    try
                    {
                        Type1Point2 sheetState = new Type1Point2(new TUIRectangle(actualLeft, actualTop, widthPts, heightPts), scale);
                        BenchEngine drawer = new BenchEngine(xls, xmlTarget, charHolder, scale, THidePrintObjects.None, false, optimizeForPrintQuality, sheetState, clipRect, null);
                        // Unlike AddTask, comments are written first and the other objects second.
                        drawer.NativePath(xls, shapes, TXlsCellRange.FullRange(), bounds, bounds, true, true);
                        drawer.NativePath(xls, shapes, TXlsCellRange.FullRange(), bounds, bounds, true, false);
                    }
                    finally
                    {
                        xmlTarget.DestroySFormat();
                    }

                    xmlTarget.ParseEmptyText();
                    tw.WriteEndDocument();
                }
            }
            finally
            {
                // Closing flushes the writer, which must happen before the builder is read below.
                tw.Close();
            }
            // When a stream was given, the builder received nothing and an empty string is
            // returned.
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds comments as a map from comment object id to its text, row and column. The map
        /// is always cleared first and stays empty when xls is null or comments are not shown as
        /// displayed.
        /// </summary>
        public static void PushTail(ExcelFile xls, Dictionary<int, NullAstNode> comments)
        {
            comments.Clear();
            if (xls == null || xls.PrintComments != TPrintComments.AsDisplayed) return;

            for (int row = 1; row <= xls.CommentRowCount(); row++)
            {
                for (int i = 1; i <= xls.CommentCountRow(row); i++)
                {
                    TRichString commentText = xls.GetCommentRow(row, i);
                    TCommentProperties commentProps = xls.GetCommentPropertiesRow(row, i);
                    // Comments without properties or with an object id of zero or less are
                    // skipped, because they could not be matched to a shape.
                    if (commentProps != null && commentProps.ObjId > 0)
                    {
                        int col = xls.GetCommentRowCol(row, i);
                        // A repeated object id keeps the last comment read.
                        comments[commentProps.ObjId] = new NullAstNode(commentText, row, col);
                    }
                }
            }
        }
    }
}
