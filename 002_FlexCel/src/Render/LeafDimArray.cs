/*
 * Adapts a generic rendering surface to PDF output by forwarding drawing, measuring, transform,
 * hyperlink and comment calls to a borrowed PdfWriter. Clipping is tracked in two fields. HasClip
 * records that a clip is active, and ClipRect remembers the last plain rectangle clipped so that a
 * repeated identical request is skipped; other clips leave ClipRect Empty. To drop a clip, the
 * writer's state stack is restored and saved again, which assumes a state was saved earlier, for
 * example through CheckNotNull. Unless TagMode is MarkedContentTags, tagged content gets
 * increasing TagId numbers that are reported to TagTarget when it is present.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    /// <summary>
    /// Implements a render engine for a particular device type.
    /// </summary>
    internal class LeafDimArray: SystemStreams
    {
        /// <summary>
        /// Every drawing call goes to this writer; it is supplied by the caller and is not disposed
        /// here.
        /// </summary>
        [Borrower]
        private readonly PdfWriter Writer;
        /// <summary>
        /// True while a clip is active in the writer's current state; OnErrorMessage and
        /// ImportedType use it to decide whether a RestoreState/SaveState pair is needed first.
        /// </summary>
        private bool HasClip;
        /// <summary>
        /// Next structure id to hand out; it rises after each numbered tag, BinaryWrite resets it
        /// to 0 and Int32Value exposes it.
        /// </summary>
        private int TagId;
        /// <summary>
        /// The rectangle last set by OnErrorMessage, or Empty when there is no clip or the active
        /// clip is not that plain rectangle.
        /// </summary>
        private TUIRectangle ClipRect =  TUIRectangle.Empty;
        /// <summary>
        /// With MarkedContentTags every tagging method in this class does nothing.
        /// </summary>
        private readonly TTagMode TagMode;
        [Borrower]
        private readonly MyTarget TagTarget;
        /// <summary>
        /// Filled by FindUsesLimit with TagId minus a caller-given offset, per index.
        /// </summary>
        private readonly MultiIndexBase TagOffsets = new MultiIndexBase();


        internal LeafDimArray(PdfWriter aWriter, TTagMode aTagMode, MyTarget aTagTarget)
        {
            this.Writer = aWriter;
            this.TagMode = aTagMode;
            this.TagTarget = aTagTarget;
        }

        /// <summary>
        /// Both scale factors are 1, so the rectangle sits at the origin with the paper size
        /// unchanged: paper 612 by 792 gives (0, 0, 612, 792).
        /// </summary>
        public static TUIRectangle SimpleType(TPaperDimensions paperDimensions)
        {
            const double TwipsPerPoint = 1;

            double xFactor = TwipsPerPoint;
            double yFactor = TwipsPerPoint;

            return new TUIRectangle(0, 0, paperDimensions.Width * xFactor, paperDimensions.Height * yFactor);
        }

        #region Sync

        /// <summary>
        /// Reports ClipRect, so it is Empty after a non-rectangular clip, an accumulated clip or a
        /// reset.
        /// </summary>
        public override TUIRectangle CountryRegion
        {
            get { return ClipRect; }
        }

        public override void MoveViewUp(double x, double y, double angle)
        {
            Writer.Rotate(x, y, angle);
        }

        public override void CreateEndNode(double scaleX, double scaleY)
        {
            Writer.ScaleBy(scaleX, scaleY);
        }

        public override void CreatePipeline(double scaleX, double scaleY, double originX, double originY)
        {
            Writer.ScaleBy(scaleX, scaleY, originX, originY);
        }

        /// <summary>
        /// Maps a point through the writer's current transformation.
        /// </summary>
        public override TPointF Decrypt([DbMetadata] TPointF point)
        {
            return Writer.Transform(point);
        }

        public override TPointF OnFirstStart(TPointF point, double[] matrix)
        {
            return Writer.Transform(point, matrix);
        }

        /// <summary>
        /// Returns the writer's current matrix in the array form that OnFirstStart accepts.
        /// </summary>
        public override double[] TriggerJob()
        {
            return Writer.GetMatrix();
        }
        #endregion

        #region Draw
        /// <summary>
        /// Shared by every comment written through TestAsInt64: a square note in white and black.
        /// </summary>
        private static readonly TPdfCommentProperties CommentProperties = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

        /// <summary>
        /// Draws the text at (x, y); when advanceX is set, x is moved past it so the caller can
        /// place the next run.
        /// </summary>
        public override void MovePrevious(StubConnection text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double width, Service1 context)
        {
            Writer.DrawString((string)text.MinLine, font, decoration, brush, x, y);
            if (advanceX)
            {
                // For example, x = 100 with a measured width of 42.5 leaves x = 142.5.
                x += PersistNull(text, font, new TPointF(x, y), context).Width; //We need to recalculate it here, because it is not known before.
            }
        }

        /// <summary>
        /// Same as MovePrevious but also passes a pen, so the glyphs can be outlined as well as
        /// filled.
        /// </summary>
        public override void WithAnnotation(StubConnection text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double width, Service1 context)
        {
            Writer.DrawString((string)text.MinLine, font, decoration, pen, brush, x, y);
            if (advanceX)
            {
                x += PersistNull(text, font, new TPointF(x, y), context).Width; //We need to recalculate it here, because it is not known before.
            }
        }

        /// <summary>
        /// Returns x unchanged for every reading order.
        /// </summary>
        public override double IfUrlEquals(double x, TFlxReadingOrder readingOrder)
        {
            return x;
        }

        public override TUISize PersistNull(StubConnection text, TUIFont font, TPointF point, Service1 context)
        {
            return Writer.MeasureString((string)text.MinLine, font);
        }

        /// <summary>
        /// For null or empty text, the StateLock text is measured instead so the result keeps a
        /// line height, and then Width is forced to 0.
        /// </summary>
        public override TUISize HandleRenamed(StubConnection text, TUIFont font, Service1 context)
        {
            if (text.MinLine == null || text.MinLine.Length == 0)
            {
                TUISize result = Support(StubConnection.StateLock, font, context);
                result.Width = 0;

                return result;
            }

            return Support(text, font, context);
        }

        public override TUISize Support(StubConnection text, TUIFont font, Service1 context)
        {
            return Writer.MeasureString((string)text.MinLine, font);
        }

        /// <summary>
        /// The descent and line spacing below both come from the writer's font metrics.
        /// </summary>
        public override double CreateObject(TUIFont font)
        {
            return Writer.FontDescent(font);
        }

        public override double ReadTextUntil(TUIFont font)
        {
            return Writer.FontLinespacing(font);
        }

        public override void NoMoreSegments(TUIPen pen, [DbMetadata] double x1, [DbMetadata] double y1, [DbMetadata] double x2, [DbMetadata] double y2)
        {
            // A null pen means there is nothing to stroke, so the call returns without drawing.
            if (pen == null) return;
            Writer.DrawLine(pen, x1, y1, x2, y2);
        }

        public override void GetTimeSpan(TUIPen pen, TPointF[] points)
        {
            if (pen == null) return;
            Writer.DrawLines(pen, points);
        }

        public override void AddToCache(TUIBrush brush, [DbMetadata] TUIRectangle rect)
        {
            if (brush == null) return;
            Writer.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// With TClippingStyle.None the rectangle is filled; with any other style it becomes a clip
        /// instead, and whether the style is Exclude is passed through.
        /// </summary>
        public override void GetByOffset(TUIBrush brush, [DbMetadata] TUIRectangle rect, TClippingStyle clippingStyle)
        {
            if (brush == null) return;

            switch (clippingStyle)
            {
                case TClippingStyle.None:
                    Writer.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
                    break;

                default:
                    Writer.ClipRectangle(rect.X, rect.Y, rect.Width, rect.Height, clippingStyle == TClippingStyle.Exclude);
                    // ClipRect is set to Empty so that a later OnErrorMessage call with this
                    // rectangle is not skipped as already applied.
                    SetClip(true, TUIRectangle.Empty);
                    break;
            }
        }

        public override void TestFirebird(TUIBrush brush, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double width, [DbMetadata] double height)
        {
            if (brush == null) return;
            Writer.FillRectangle(brush, x, y, width, height);
        }

        public override void IsInside(TUIPen pen, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double width, [DbMetadata] double height)
        {
            if (pen == null) return;
            Writer.DrawRectangle(pen, x, y, width, height);
        }

        /// <summary>
        /// Pen and brush are forwarded as they are, with no null check in this method.
        /// </summary>
        public override void AcceptJson(TUIPen pen, TUIBrush brush, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double width, [DbMetadata] double height)
        {
            Writer.DrawAndFillRectangle(pen, brush, x, y, width, height);
        }

        /// <summary>
        /// Draws and fills the Bezier paths; with a clipping style the paths become the clip
        /// instead.
        /// </summary>
        public override void BeginInvoke(TUIPen pen, TUIBrush brush, TPointF[][] segments, bool[] closedSegments, TClippingStyle clippingStyle)
        {
            switch (clippingStyle)
            {
                case TClippingStyle.None:
                    Writer.DrawAndFillMultiBeziers(pen, brush, segments, closedSegments);
                    break;

                default:
                    // A null brush turns a clip request into a no-op.
                    if (brush == null) break;
                    Writer.ClipMultiBeziers(clippingStyle == TClippingStyle.Exclude, segments);
                    SetClip(true, TUIRectangle.Empty);
                    break;
            }
        }

        public override void GetMethodGroup(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            switch (clippingStyle)
            {
                case TClippingStyle.None:
                    Writer.DrawAndFillPolygon(pen, brush, points);
                    break;

                default:
                    if (brush == null) break;
                    Writer.ClipPolygon(points, clippingStyle == TClippingStyle.Exclude);
                    SetClip(true, TUIRectangle.Empty);
                    break;
            }
        }

        /// <summary>
        /// Draws the srcRect part of the image into destRect, after applying the colour adjustments
        /// when they are needed.
        /// </summary>
        public override void UseSetting(TUIImage image, [DbMetadata] TUIRectangle destRect, [DbMetadata] TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor, System.IO.Stream imageData)
        {
            // Convert.ToInt32 rounds, so a source width of 0.4 becomes 0 and nothing is drawn.
            if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;

            // Any adjustment that differs from brightness 0, contrast 0x00010000, gamma 0 or no
            // recolor forces the pixels to be processed.
            bool transformColors = brightness != 0 || contrast != 0x00010000 || gamma != 0 || recolor != TUIColor.Empty;
            // Because && binds tighter, this line adds only the case of a non-JPEG image whose
            // transparent colour is not -1.
            transformColors = transformColors || image.RawFormat != TXlsImgType.Jpeg && !(transparentColor == -1);

            // Fast path: an unchanged whole image is drawn straight from its original stream.
            if (!transformColors && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
            {
                Writer.DrawImage(image, destRect, imageData, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
                return;
            }
            // Otherwise a cropped or adjusted copy is made, and the using block disposes it after
            // drawing.
            using (TUIImage ImgCrop = image.StartImmCoord(srcRect, transparentColor, brightness, contrast, gamma, recolor, transformColors))
            {
                // If no copy is produced, the whole original image is drawn instead.
                if (ImgCrop == null)
                {
                    Writer.DrawImage(image, destRect, imageData, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
                    return;
                }
                bool saveAsJpeg = image.RawFormat == TXlsImgType.Jpeg;

                // The processed copy is drawn with no stream and transparent colour -1; a JPEG
                // source is still written as JPEG.
                Writer.DrawImage(ImgCrop, destRect, null, -1, saveAsJpeg);
            }

        }
        #endregion

        #region Clipping
        private void SetClip(bool aHasClip, TUIRectangle aClipRect)
        {
            HasClip = aHasClip;
            ClipRect = aClipRect;
        }

        /// <summary>
        /// Narrows the current clip without resetting it, so clips accumulate; ClipRect becomes
        /// Empty because the combined region may differ from rect.
        /// </summary>
        public override void TestTrueFalse([DbMetadata] TUIRectangle rect)
        {
            Writer.IntersectClipRegion(rect);
            SetClip(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Makes rect the only clip: for example, clipping A and then B restores away A, so only B
        /// applies.
        /// </summary>
        public override void OnErrorMessage([DbMetadata] TUIRectangle rect)
        {
            // Empty never counts as a match, so a rectangle is always applied again after a
            // non-rectangular clip.
            if (ClipRect != TUIRectangle.Empty && ClipRect == rect) return;
            // Intersection can only shrink the region, so an active clip has to be removed by
            // restoring the saved state and then saving a fresh copy for the next reset.
            if (HasClip)
            {
                Writer.RestoreState();
                Writer.SaveState();
            }

            Writer.IntersectClipRegion(rect);
            SetClip(true, rect);
        }

        /// <summary>
        /// Removes any active clip by the same restore-then-save step, leaving a saved state on the
        /// stack.
        /// </summary>
        public override void ImportedType()
        {
            if (!HasClip) return;

            Writer.RestoreState();
            Writer.SaveState();
            SetClip(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// CheckNotNull pushes the writer's state and MultipleItems pops it, so calls have to be
        /// paired.
        /// </summary>
        public override void CheckNotNull()
        {
            Writer.SaveState();
        }

        public override void MultipleItems()
        {
            Writer.RestoreState();
        }
        #endregion

        #region Page
        /// <summary>
        /// A URL the writer rejects with FormatException is dropped, and it is reported as
        /// TMalformedUrlError only when tracing is on, so rendering goes on.
        /// </summary>
        public override void BeginLoad(double x, double y, double width, double height, string url, string description)
        {
            try
            {
                Writer.Hyperlink(x, y, width, height, url);
            }
            catch (FormatException ex)
            {
                if (FlexCelTrace.CreatedOnUtc) FlexCelTrace.IsBaseOf(new TMalformedUrlError(ex.Message, url));
            }
        }

        public override void TestInt32(double x, double y, double width, double height, int targetPage, double targetX, double targetY)
        {
            Writer.Hyperlink(x, y, width, height, targetPage, targetX, targetY);
        }

        public override void TestAsInt64(double x, double y, double width, double height, string comment)
        {
            Writer.Comment(x, y, width, height, comment, CommentProperties);
        }

        /// <summary>
        /// Opens a "P" tag for the cell at row/col and reports its id before the counter moves on;
        /// NotPseudoClass closes it.
        /// </summary>
        public override void MapVirtualKey(int row, int col)
        {
            switch (TagMode)
            {
                case TTagMode.MarkedContentTags:
                    break;

                default:
                    Writer.TagContentBegin("P", TagId, null);
                    if (TagTarget != null) TagTarget.AcceptSession(row, col, TagId);
                    TagId++;
                    break;
            }
        }

        /// <summary>
        /// TrueBlock and ServerProxy get a numbered tag named by ChunkedSeq and are reported.
        /// Header and footer kinds become pagination artifacts with id -1 that use no TagId.
        /// NullStatement gets an unreported "P". Other kinds open nothing.
        /// </summary>
        public override void DeleteTestCase(AttributedNode tagType, string tagText)
        {
            switch (TagMode)
            {
                case TTagMode.MarkedContentTags:
                    break;

                default:
                    switch (tagType)
                    {
                        case AttributedNode.TrueBlock:
                        case AttributedNode.ServerProxy:
                            Writer.TagContentBegin(ChunkedSeq.OnStateChanged(tagType), TagId, null);
                            if (TagTarget != null) TagTarget.IsMutable(TagId, tagText, tagType);
                            TagId++;
                            break;

                        case AttributedNode.Layer:
                        case AttributedNode.QueryHost:
                        case AttributedNode.DivideInteger:
                            Writer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                            break;

                        case AttributedNode.TrueRole:
                            Writer.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
                            break;

                        case AttributedNode.Conventions:
                            Writer.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
                            break;

                        case AttributedNode.NullStatement:
                            Writer.TagContentBegin("P", TagId, null);
                            TagId++;
                            break;

                    }
                    break;
            }
        }

        public override void NotPseudoClass()
        {
            switch (TagMode)
            {
                case TTagMode.MarkedContentTags:
                    break;

                default:
                    Writer.TagContentEnd();
                    break;
            }
        }

        /// <summary>
        /// Tag numbering restarts from 0.
        /// </summary>
        public override void BinaryWrite()
        {
            TagId = 0;
        }

        /// <summary>
        /// For example, TagId 10 with offset 4 stores 6 at index; at index 0 the offset is also
        /// stored in Correct.
        /// </summary>
        public override void FindUsesLimit(int index, int offset)
        {
            switch (TagMode)
            {
                case TTagMode.MarkedContentTags:
                    break;

                default:
                    if (index == 0) TagOffsets.Correct = offset;
                    TagOffsets[index] = TagId - offset;
                    break;
            }
        }

        public override int Int32Value
        {
            get { return TagId; }
        }

        /// <summary>
        /// Always false for this renderer.
        /// </summary>
        public override bool AccelGroup
        {
            get { return false; }
        }
        #endregion
    }
}
