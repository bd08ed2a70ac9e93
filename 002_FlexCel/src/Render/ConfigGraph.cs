/*
 * Adapts an abstract drawing interface to a PDF writer, passing drawing, measuring, transform,
 * image and link calls to Pdf.PdfWriter and mostly doing nothing when the pen or brush is null.
 * Clipping is tracked with two fields: once a clip is applied, later clip changes restore the
 * writer's saved state and save it again, and the last rectangle set through Test3x1 lets an
 * identical request be skipped. Tagging calls emit marked content only in full tag mode, numbering
 * tagged items with a counter that FindColumn resets and AllocSize reports. StringHeap pairs a
 * count with a point array, and TextCodec gives each distinct item a stable numbered name in
 * first-seen order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Forwards the drawing and tagging calls to a PDF writer.
	/// </summary>
	internal class SkillResponses: ConfigGraph
	{
		/// <summary>
		/// Holds the rectangle last applied by Test3x1. Other clip operations store Empty here, so
		/// Test3x1's skip check only matches a rectangle that it set itself.
		/// </summary>
		private TUIRectangle FExpirationDate = TUIRectangle.Empty; //We are clipping to *at most* this rectangle.
		/// <summary>
		/// True once a clip has been applied to the writer state. A PDF clip can only shrink within
		/// a graphics state, so Test3x1 and SeqReturnsASeq use this flag to decide whether to
		/// restore and re-save the state first.
		/// </summary>
		private bool FAdjustBack = false; //there are some extra calls we need to do if we are setting an adjustement.

		[Borrower]
		private readonly Pdf.PdfWriter Renderer;
        private readonly Pdf.TTagMode _DebugTagMode;
        [Borrower]
        private readonly MatchMode _TagDictionary;
        /// <summary>
        /// Next marked-content id given to TagContentBegin. It grows by one for each numbered tag,
        /// and FindColumn sets it back to zero.
        /// </summary>
        private int _TagCounter;
        /// <summary>
        /// Stores, per column, how many numbered tags were issued since the tagStart passed to
        /// ViewResolver.
        /// </summary>
        private readonly Pdf.ClaimsResponse _Alloc = new Pdf.ClaimsResponse();

        internal SkillResponses(Pdf.PdfWriter pdfRenderer, Pdf.TTagMode taggingMode, MatchMode tagDictionary)
		{
            Renderer = pdfRenderer;
            _DebugTagMode = taggingMode;
            _TagDictionary = tagDictionary;
		}

		#region Draw Responses
		/// <summary>
		/// With a scale factor of 1, the paper size is kept as is, so a 595 by 842 page gives the
		/// rectangle (0, 0, 595, 842).
		/// </summary>
		public static TUIRectangle ToRoute(Core.TPaperDimensions date)
		{
            double dpiX = 1;
            double dpiY = dpiX;

			return new TUIRectangle(0,
				0,
				date.Width * dpiX,
				date.Height * dpiY);
		}

		#endregion

		#region setresponses
        /// <summary> Return the clipping rectangle.
        /// </summary>
        public override TUIRectangle BufferedOutput { get { return FExpirationDate; } }


        public override void StringCompare(double angle, double x, double y)
        {
            Renderer.Rotate(angle, x, y);
        }

        public override void MDCTest(double scaleX, double scaleY)
        {
            Renderer.ScaleBy(scaleX, scaleY);
        }

        public override void GetOperation(double xx, double xy, double yx, double yy)
        {
            Renderer.ScaleBy(xx, xy, yx, yy);
        }

        public override TPointF IgnoreGate([LeafBClass] TPointF point)
        {
            return Renderer.Transform(point);
        }

        public override TPointF OuterJoin(TPointF point, double[] matrix)
        {
            return Renderer.Transform(point, matrix);
        }

        public override double[] GetTimeAfter()
        {
            return Renderer.GetMatrix();
        }

        public override void ProcessEnum(CecilLoader data,
                                       TUIFont font, TUITextDecoration textDecoration, TUIBrush brush,
                                        ref double x, double y, bool advance, double width, RedEyeRemove format)
        {
            // When advance is true, x is moved past the drawn text so that consecutive calls lay
            // runs end to end; for example, x = 10 with a measured width of 25 becomes 35.
            Renderer.DrawString((string)data.Configurators, font, textDecoration, brush, x, y);
            if (advance)
            {
                x += ReadElem(data, font, new TPointF(x, y), format).Width;
            }
        }

        public override void InheritTypes(CecilLoader data,
                                       TUIFont font, TUITextDecoration textDecoration, TUIPen pen, TUIBrush brush,
                                        ref double x, double y, bool advance, double width, RedEyeRemove format)
        {

            // Same as ProcessEnum, but the pen is also passed so the writer can outline the
            // glyphs.
            Renderer.DrawString((string)data.Configurators, font, textDecoration, pen, brush, x, y);

            if (advance)
            {
                x += ReadElem(data, font, new TPointF(x, y), format).Width;
            }
        }

        /// <summary>
        /// Reading order is not used here; the alignment amount is returned unchanged.
        /// </summary>
        public override double RemovePaging(double alignAmount, TFlxReadingOrder readingOrder)
        {
            return alignAmount;
        }

        /// <summary>
        /// The point and format are ignored; the size depends only on the text and the font.
        /// </summary>
        public override TUISize ReadElem(CecilLoader data, TUIFont font, TPointF point, RedEyeRemove format)
        {
            return Renderer.MeasureString((string)data.Configurators, font);
        }

        public override TUISize ReplaceWith(CecilLoader data, TUIFont font, RedEyeRemove format)
        {
            // For null or empty text, CecilLoader.CanSetText is measured instead so the height
            // still comes from the font, and the width is then set to 0. An empty run therefore
            // keeps its line height but takes no horizontal space.
            if (data.Configurators == null || data.Configurators.Length == 0)
            {
                TUISize ret = ProcessAllFor(CecilLoader.CanSetText, font, format);
                ret.Width = 0;
                return ret;
            }

            return ProcessAllFor(data, font, format);
        }

        public override TUISize ProcessAllFor(CecilLoader data, TUIFont font, RedEyeRemove format)
        {
            return Renderer.MeasureString((string)data.Configurators, font);
        }

        public override double Gather(TUIFont font)
        {
            return Renderer.FontDescent(font);
        }

        public override double RegisterFrame(TUIFont font)
        {
            return Renderer.FontLinespacing(font);
        }

        public override void AfterRollback(TUIPen pen, [LeafBClass] double x1, [LeafBClass] double y1, [LeafBClass] double x2, [LeafBClass] double y2)
        {
            // A null pen means there is nothing to stroke, so the call is a no-op.
            if (pen == null) return;
            Renderer.DrawLine(pen, x1, y1, x2, y2);
        }

        public override void FromHexChar(TUIPen pen, TPointF[] points)
        {
            if (pen == null) return;
            Renderer.DrawLines(pen, points);
        }

        public override void AssignHash(TUIBrush brush, [LeafBClass] TUIRectangle rect)
        {
            if (brush == null) return;
            Renderer.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public override void EnterMode(TUIBrush brush, [LeafBClass] TUIRectangle clipBounds, TClippingStyle clippingStyle)
        {
            if (brush == null) return;

            // Without a clipping style, the brush fills the bounds. Otherwise the bounds become
            // the clip (inverted for Exclude) and nothing is painted, although a non-null brush is
            // still required.
            if (clippingStyle == TClippingStyle.None)
            {
                Renderer.FillRectangle(brush, clipBounds.X, clipBounds.Y, clipBounds.Width, clipBounds.Height);
                return;
            }

            Renderer.ClipRectangle(clipBounds.X, clipBounds.Y, clipBounds.Width, clipBounds.Height , clippingStyle == TClippingStyle.Exclude);
            // Stores Empty so that a later Test3x1 with these same bounds is not skipped as
            // already applied.
            SetFlags1(true, FlexCel.Core.TUIRectangle.Empty);
        }

        public override void GetMappings(TUIBrush brush, [LeafBClass] double x, [LeafBClass] double y, [LeafBClass] double width, [LeafBClass] double height)
        {
            if (brush == null) return;
            Renderer.FillRectangle(brush, x, y, width, height);
        }

        public override void ConvertToSByte(TUIPen pen, [LeafBClass] double x, [LeafBClass] double y, [LeafBClass] double width, [LeafBClass] double height)
        {
            if (pen == null) return;
            Renderer.DrawRectangle(pen, x, y, width, height);
        }

        public override void CreateTraceLog(TUIPen pen, TUIBrush brush, [LeafBClass] double x, [LeafBClass] double y, [LeafBClass] double width, [LeafBClass] double height)
        {
            // No null checks are made here; the writer receives the pen and brush exactly as
            // given.
            Renderer.DrawAndFillRectangle(pen, brush, x, y, width, height);
        }

        public override void IfDelete(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] joins, TClippingStyle clippingStyle)
        {
            if (clippingStyle == TClippingStyle.None)
            {
                Renderer.DrawAndFillMultiBeziers(pen, brush, points, joins);
            }
            else
            {
                // When clipping, a null brush skips the clip entirely, matching EnterMode and
                // SetPosition.
                if (brush == null) return;
                Renderer.ClipMultiBeziers(clippingStyle == TClippingStyle.Exclude, points);
                SetFlags1(true, FlexCel.Core.TUIRectangle.Empty);
            }
        }

        public override void SetPosition(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            if (clippingStyle == TClippingStyle.None)
            {
                Renderer.DrawAndFillPolygon(pen, brush, points);
            }
            else
            {
                if (brush == null) return;
                Renderer.ClipPolygon(points, clippingStyle == TClippingStyle.Exclude);
                SetFlags1(true, FlexCel.Core.TUIRectangle.Empty);
            }
        }
        
        public override void RemoveDotSlash(TUIImage picture, [LeafBClass] TUIRectangle dstRect, [LeafBClass] TUIRectangle srcRect, long transparentColor,
            int brightness, int contrast, int gamma, TUIColor shadowColor, Stream stream)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even. A width of
            // 0.4 or 0.5 becomes 0 and nothing is drawn, while 0.6 becomes 1 and drawing
            // continues.
            if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;
            // The values compared here count as no adjustment; any other brightness, contrast,
            // gamma or shadow color forces a processed copy.
            bool transformPicture = (brightness != 0 || contrast != 65536 || gamma != 0 || shadowColor != TUIColor.Empty);

            // A transparent color other than -1 also forces processing, except for JPEG pictures,
            // which pass the color straight to the writer.
            transformPicture = transformPicture || (picture.RawFormat != TXlsImgType.Jpeg && transparentColor != -1);

            // Only an unprocessed picture drawn whole, with srcRect at (0,0) and matching the
            // picture's size, can be drawn from its original stream.
            if (!transformPicture && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == picture.Width && srcRect.Height == picture.Height)
            {
                Renderer.DrawImage(picture, dstRect, stream, transparentColor, picture.RawFormat == TXlsImgType.Jpeg);
            }
            else
            {
                // Builds a new image from srcRect and the adjustments. The using block disposes it
                // once it has been drawn.
                using (TUIImage bmp = picture.ExitCallback(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, transformPicture))
                {
                    // If no image comes back, the original picture and stream are drawn as is,
                    // without the crop or adjustments.
                    if (bmp == null)
                    {
                        Renderer.DrawImage(picture, dstRect, stream, transparentColor, picture.RawFormat == TXlsImgType.Jpeg);
                        return;
                    }

                    bool oldTrans = picture.RawFormat == TXlsImgType.Jpeg;
                    // The processed image is drawn without a stream and with -1 as the transparent
                    // color, because ExitCallback already received transparentColor. The JPEG flag
                    // still follows the source picture's format.
                    Renderer.DrawImage(bmp, dstRect, null, -1, oldTrans);
                }
            }
        }



		/// <summary>
		/// Both clip fields are updated only here, so they change together.
		/// </summary>
		private void SetFlags1(bool clipping, TUIRectangle defBounds)
		{
			FAdjustBack = clipping;
            FExpirationDate = defBounds;
        }

        public override void EnumTest([LeafBClass] TUIRectangle bounds)
        {
            // The new clip is intersected with the current one without restoring, so it can only
            // narrow the clip. Empty is stored because the result is not simply bounds.
            Renderer.IntersectClipRegion(bounds);
            SetFlags1(true, FlexCel.Core.TUIRectangle.Empty);
        }

        public override void Test3x1([LeafBClass] TUIRectangle bounds)
        {
            // Skips the restore and re-clip when bounds equals the last rectangle applied here.
            // Empty never matches, so it is never skipped on that basis.
            if (FExpirationDate != TUIRectangle.Empty && FExpirationDate == bounds) return;


            // Restoring drops every earlier clip, and saving again keeps a clean state to return
            // to for the next clip. This relies on a SaveState already being open, as from
            // EndOperation.
            if (FAdjustBack)
            {
                Renderer.RestoreState();
                Renderer.SaveState();
            }

            Renderer.IntersectClipRegion(bounds);
            SetFlags1(true, bounds);
        }

        public override void SeqReturnsASeq()
        {
            // Removes any clip: when none has been applied there is nothing to restore.
            if (!FAdjustBack) return;

            Renderer.RestoreState();
            Renderer.SaveState();

            SetFlags1(false, FlexCel.Core.TUIRectangle.Empty);
        }

        /// <summary>
        /// Opens a saved state; DockTarget closes it. The clip resets above restore back to the
        /// most recent saved state.
        /// </summary>
        public override void EndOperation()
        {
            Renderer.SaveState();
        }

        public override void DockTarget()
        {
            Renderer.RestoreState();
        }


        public override void ImplicitCast(double left, double top, double width, double height, string url, string description)
        {
            // A FormatException from the writer means the link is skipped. The error is reported
            // to the trace only when HasVariables is true; otherwise it is silent.
            try
            {
                Renderer.Hyperlink(left, top, width, height, url);
            }
            catch (FormatException ex)
            {
                if (FlexCelTrace.HasVariables)
                {
                    FlexCelTrace.TestNotEquals(new TMalformedUrlError(ex.Message, url));
                }
            }
        }

        public override void HasBodyData(double left, double top, double width, double height, int targetPage, double targetX, double targetY)
        {
            // Links to a position (targetX, targetY) on page targetPage inside the same document.
            Renderer.Hyperlink(left, top, width, height, targetPage, targetX, targetY);
        }

        public override void TestGreen(double x, double y, double width, double height, string comment)
        {
            Renderer.Comment(x, y, width, height, comment, CommentProperties);
        }

        /// <summary>
        /// All comments share one appearance: a square note annotation using white and black.
        /// </summary>
        private static readonly Pdf.TPdfCommentProperties CommentProperties =
            new Pdf.TPdfCommentProperties(Pdf.TPdfCommentType.Square, Pdf.TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

        public override void MethodAttr(int format, int name)
        {
            // Tagging does nothing unless the mode is Full.
            if (_DebugTagMode != Pdf.TTagMode.Full) return;

            // Opens a paragraph tag using the current counter as its id, records format and name
            // against that id when a dictionary is present, and then moves the counter forward.
            Renderer.TagContentBegin("P", _TagCounter, null);
            if (_TagDictionary != null) _TagDictionary.FromMemtable(format, name, _TagCounter);
            _TagCounter++;
        }

        public override void ConvertMode(ConstSpec type, string imageAlt)
        {
            if (_DebugTagMode != Pdf.TTagMode.Full) return;
            // FirstLineStart and AgentVar get a tag named by MongoServer.NullableValue and record
            // imageAlt. HttpPipe gets a numbered paragraph with no dictionary entry. The other
            // listed cases become artifacts with id -1 and use no counter value, and any unlisted
            // type opens nothing.
            switch (type)
            {
                case ConstSpec.FirstLineStart:
                    Renderer.TagContentBegin(Pdf.MongoServer.NullableValue(type), _TagCounter, null);
                    if (_TagDictionary != null) _TagDictionary.SetDisplayName(_TagCounter, imageAlt, type);
                    _TagCounter++;
                    break;

                case ConstSpec.ViewEngineHost:
                    // The property string marks a pagination artifact and says where it is
                    // attached (top, bottom or left) and whether it counts as header or footer.
                    Renderer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                case ConstSpec.Adorner:
                    Renderer.TagContentBegin("Artifact", -1, "/Attached[/Bottom]/Subtype/Footer/Type/Pagination");
                    break;

                case ConstSpec.HttpPipe:
                    Renderer.TagContentBegin("P", _TagCounter, null);
                    _TagCounter++;
                    break;

                case ConstSpec.AgentVar:
                    Renderer.TagContentBegin(Pdf.MongoServer.NullableValue(type), _TagCounter, null);
                    if (_TagDictionary != null) _TagDictionary.SetDisplayName(_TagCounter, imageAlt, type);
                    _TagCounter++;
                    break;

                case ConstSpec.TypeCount:
                    Renderer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                case ConstSpec.DisposeMe:
                    Renderer.TagContentBegin("Artifact", -1, "/Attached[/Left]/Subtype/Header/Type/Pagination");
                    break;
                   
                case ConstSpec.BodyRole:
                    Renderer.TagContentBegin("Artifact", -1, "/Attached[/Top]/Subtype/Header/Type/Pagination");
                    break;

                default:
                    break;
            }
        }

        public override void SetUpdated()
        {
            if (_DebugTagMode != Pdf.TTagMode.Full) return;
            // Closes the marked content opened most recently by TagContentBegin.
            Renderer.TagContentEnd();
        }

        public override void FindColumn()
        {
            // The next numbered tag will use id 0.
            _TagCounter = 0;
        }

        public override void ViewResolver(int column, int tagStart)
        {
            if (_DebugTagMode != Pdf.TTagMode.Full) return;
            // Column 0 sets the base tag number. Each column then stores the count of tags issued
            // since tagStart; for example, tagStart 5 with the counter at 8 stores 3.
            if (column == 0)
                _Alloc.UnsafeScope = tagStart;
            _Alloc[column] = _TagCounter - tagStart;
        }

        /// <summary>
        /// Equals the number of numbered tags issued since the last FindColumn.
        /// </summary>
        public override int AllocSize { get { return _TagCounter; } }

        public override bool LocalSettings
        {
            // Always false for this writer.
            get { return false; }
        }

		#endregion
	}

	/// <summary>
	/// Pairs an element count with an array of points. The array is stored by reference.
	/// </summary>
	internal struct StringHeap
	{
		public int ChannelCredentials;
        public double[] BodyDescription;

        public StringHeap(int elemCount, double[] points)
        {
            ChannelCredentials = elemCount;
            BodyDescription = points;
        }
	}

    internal class TextCodec
    {
        /// <summary>
        /// Maps each item to its number, starting at 1. FImages keeps the items in insertion order
        /// for index lookup.
        /// </summary>
        private readonly Dictionary<Ordering, int> _Clipboard = new Dictionary<Ordering, int>();
		private readonly List<Ordering> FImages = new List<Ordering>();
        private readonly string FPrefix;

        internal TextCodec(string prefix)
        {
            // A null prefix becomes empty, so names then start directly with "clip".
            if (prefix == null) FPrefix = string.Empty; else FPrefix = prefix;
        }

        internal string GetKeyIndex(Ordering image)
        {
            int index;
            // An item that was seen before always gets back the same name.
            if (_Clipboard.TryGetValue(image, out index))
            {
                return MakeRegex(index);
            }
            else
            {
                FImages.Add(image);
                // The number is the count after adding, so the first item gets 1. The indexer is
                // 0-based, so item n is found at this[n - 1].
                _Clipboard[image] = FImages.Count;
                return MakeRegex(FImages.Count);
            }
        }

        public string MakeRegex(int imageName)
        {
            // Numbers are padded to two digits: with prefix "p", 3 gives "pclip03" and 123 gives
            // "pclip123".
            return FPrefix + "clip" + imageName.ToString("00");
        }

        public int GetParams
        {
            get
            {
                return FImages.Count;
            }
        }

        public Ordering this[int index]
        {
            get
            {
                return FImages[index];
            }
        }
    }
}
