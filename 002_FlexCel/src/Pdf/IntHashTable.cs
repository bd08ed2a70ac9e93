/*
 * Keeps the document's pages in insertion order, along with one resource store (MvxStorePage) that
 * all pages share. SelectCreator adds each page and registers that page's FakePosition with the
 * shared store. The calls for links, comments, StructParents and NotSpecified all act on the most
 * recently added page, so they must follow the creation of the page they belong to. Font, image,
 * brush and alpha calls are forwarded to the shared store. GetInstruction writes the page tree
 * object, then every page through Planerator.DoSwitch, and finally the shared resources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using FlexCel.Core;
using System.Text;
using FlexCel.Pdf;
using System.IO;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds the pages of the document and the resources they share.
    /// </summary>
    internal class IntHashTable : NLogApiMerger
    {
        private readonly List<CopyInput> Pages;
        /// <summary>
        /// Object id of the page tree, written as the Parent of every page.
        /// </summary>
        internal int Misuse;
        private readonly MvxStorePage Resources;
        /// <summary>
        /// Next StructParents number to hand out; ParseHundreds increments it.
        /// </summary>
        internal int GlobalMembers;

        internal IntHashTable(int pagesId, GuessFileType fileType, bool compress, AsyncSemaphore semaphore)
        {
            Pages = new List<CopyInput>();
            Resources = new MvxStorePage(fileType, compress, semaphore);
            Misuse = pagesId;
        }

        internal void SelectCreator(int pageId, int contentsId, TPaperDimensions paperDimensions)
        {
            CopyInput page = new CopyInput(pageId, new OAuthControl(contentsId, paperDimensions), new EffectsActions());
            Pages.Add(page);
            Resources.SetWithBuffer(page.FakePosition);
        }

        /// <summary>
        /// Returns true for an out-of-range 1-based page number; with 3 pages, 0 and 4 are rejected
        /// while 1 to 3 pass.
        /// </summary>
        internal bool OnValueChanged(int pageNumber)
        {
            return pageNumber < 1 || pageNumber > Pages.Count;
        }

        internal int MultiPoint(int pageNumber)
        {
            if (OnValueChanged(pageNumber))
                PdfMessages.ThrowException(PdfErr.ErrInvalidPageNumber, new object[] { pageNumber, Pages.Count });

            // Converts the 1-based number to a list index, so page 1 reads Pages[0].
            return Pages[pageNumber - 1].r54a83f793c6c4a02bb9937f0c0dace61;
        }

        /// <summary>
        /// Zero-based, unlike MultiPoint, and unchecked beyond the list's own bounds check.
        /// </summary>
        internal CopyInput this[int index]
        {
            get
            {
                return Pages[index];
            }
        }

        /// <summary>
        /// Writes the page tree and every page in it.
        /// </summary>
        internal void GetInstruction(SecondChrome writer, PopType xref, TileData fieldData)
        {
            BodyExpr.ErrorMessage4(xref, writer, Misuse);
            NLogApiMerger.GetTokenSecret(writer);
            NLogApiMerger.HandleCreated(writer, TPdfToken.TypeName, TPdfToken.PagesName);
            // Kids lists page references in list order, which fixes the page order of the
            // document.
            WriteKids(writer, xref);
            NLogApiMerger.SetEnd(writer, TPdfToken.CountName, Pages.Count);
            HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.ResourcesName));
            // The shared resource dictionary is written inside the page tree dictionary itself.
            Resources.MapIdProperty(writer, xref, true);
            NLogApiMerger.AddFieldLayout(writer);
            BodyExpr.SetUnchecked(writer);

            int pageCount = Pages.Count;
            for (int i = 0; i < pageCount; i++)
            {
                CopyInput page = Pages[i];
                // Resources.Underlying is passed by ref so that every page continues the same
                // resource counter.
                Planerator.DoSwitch(writer, Misuse, page, fieldData, xref, i, pageCount, ref Resources.Underlying);
                // Annotation objects get the 1-based page number, while DoSwitch was given the
                // 0-based index.
                page.UsedNonces.GatherMethods(writer, xref, this, i + 1);
            }

            // The shared resource objects are written only after the page tree and all pages.
            Resources.PreProcessLine(writer, xref);
        }

        private void WriteKids(SecondChrome writer, PopType xref)
        {
            HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.KidsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
            for (int i = 0; i < Pages.Count; i++)
            {
                BodyExpr.ConvertEnum(writer, Pages[i].r54a83f793c6c4a02bb9937f0c0dace61);
            }
            HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        internal HomeInput BoundLerp(SecondChrome writer, TFontMapping fontMapping, TUIFont font, bool useFallback, TFontEmbed fontEmbed, TFontSubset fontSubset, bool useKerning, TPdfType pdfType, VenuesResponse fontEvents, ref ThemeManager lastFont, bool vertical, out double lineGap)
        {
            return Resources.AddFermionTerm(writer, fontMapping, font, useFallback, fontEmbed, fontSubset, useKerning, pdfType, fontEvents, ref lastFont, vertical, out lineGap);
        }

        internal HomeInput GetMethodName(TFontMapping fontMapping, TUIFont font, bool useFallback, TFontEmbed fontEmbed, TFontSubset fontSubset, bool useKerning, TPdfType pdfType, VenuesResponse fontEvents)
        {
            return Resources.ForBlobTraffic(fontMapping, font, useFallback, fontEmbed, fontSubset, useKerning, pdfType, fontEvents);
        }

        internal void RemoveItemAt(SecondChrome writer, TUIImage image, Stream imageData, long imageSize, bool isMask, TUIRectangle coords)
        {
            Resources.Negations(writer, image, imageData, imageSize, isMask, coords);
        }

        internal void HeadTags(SecondChrome writer, TUIHatchBrush brush)
        {
            Resources.TestMySql51(writer, brush.HatchStyle, brush.ForegroundColor);
        }

        internal void IsRedirectable(SecondChrome writer, TUITextureBrush brush, double[] matrix)
        {
            Resources.SetTimeToLive(writer, brush.Image, matrix);
        }

        internal void ReadAsDateTime(SecondChrome writer, TUILinearGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, string patternName)
        {
            TUIColorBlend blend = brush.InterpolationColors;
            WriteAlphaMask(writer, rect, clipRect, patternName, blend);
            Resources.GetOptionParts(writer, IntLiteral.SnapshotData, blend, rect, rect.Location, clipRect, patternName);
        }

        /// <summary>
        /// Adds an alpha mask only when the blend has stops and the writer's flag is set. If every
        /// stop has the same alpha, that value is used as a constant alpha, and when it is 255
        /// nothing is written. If the alphas differ, a grayscale gradient is built, each stop's
        /// gray level equal to its alpha, and used as the mask with constant alpha 255. Stops at
        /// 128 and 128 give constant alpha 128 and an empty mask; stops at 255 and 0 give a
        /// white-to-black mask.
        /// </summary>
        private void WriteAlphaMask(SecondChrome writer, TUIRectangle rect, TUIRectangle clipRect, string patternName, TUIColorBlend blend)
        {
            int stopCount = blend.Count;
            if (stopCount <= 0 || !writer.e6b3b823dc72f47d59406a4cd5e1c01eb)
                return;

            int alpha = blend[0].Color.A;
            bool hasAlpha = alpha != 255;
            for (int i = 1; i < stopCount; i++)
            {
                if (blend[i].Color.A != alpha)
                {
                    // -1 marks differing alphas and cannot collide with a real alpha, which lies
                    // in 0 to 255.
                    alpha = -1;
                    hasAlpha = true;
                    break;
                }
            }

            if (!hasAlpha)
                return;

            int constantAlpha;
            QueryScript mask;
            if (alpha == -1)
            {
                constantAlpha = 255;
                TUIColorBlend alphaBlend = new TUIColorBlend(blend.Count);
                for (int i = 0; i < blend.Count; i++)
                {
                    int stopAlpha = blend[i].Color.A;
                    alphaBlend[i] = new TUIGradientStop(blend[i].Position, TUIColor.FromArgb(stopAlpha, stopAlpha, stopAlpha));
                }
                // The mask reuses the brush's geometry and pattern name so it lines up with the
                // colored gradient.
                mask = Resources.GoToDefinition(IntLiteral.SnapshotData, alphaBlend, rect, rect.Location, clipRect, patternName, false).OnTokenChanged();
            }
            else
            {
                constantAlpha = alpha;
                mask = new QueryScript(string.Empty, null);
            }

            TestHexInfo(writer, constantAlpha, TPdfToken.CommandSetAlphaBrush, mask, PdfConvert.RectToString(rect, true));
        }

        internal void CheckToken(SecondChrome writer, TUIPathGradientBrush brush, TUIRectangle rect, TUIRectangle clipRect, TPointF center, string patternName)
        {
            TUIColorBlend blend = brush.InterpolationColors;
            // The mask is written before the gradient pattern it applies to.
            WriteAlphaMask(writer, rect, clipRect, patternName, blend);
            Resources.GetOptionParts(writer, IntLiteral.CommentRegex, blend, rect, center, clipRect, patternName);
        }

        internal void TestHexInfo(SecondChrome writer, int alpha, TPdfToken command, QueryScript mask, string bbox)
        {
            Resources.CreateResolved(writer, alpha, command, mask, bbox);
        }

        internal void TestOneC(double x1, double y1, double x2, double y2, string url)
        {
            // Links are silently dropped when no page exists yet.
            if (Pages.Count <= 0)
                return;

            Pages[Pages.Count - 1].UsedNonces.TestEventFlow(new AbsFunction(x1, y1, x2, y2, url));
        }

        internal void OperatorNN(double x1, double y1, double x2, double y2, int targetPage, double targetX, double targetY)
        {
            if (Pages.Count <= 0)
                return;

            Pages[Pages.Count - 1].UsedNonces.TestEventFlow(new BulkUpdater(x1, y1, x2, y2, targetPage, targetX, targetY));
        }

        internal void OnValidate(double x1, double y1, double x2, double y2, string comment, TPdfCommentProperties properties)
        {
            if (Pages.Count <= 0)
                return;

            Pages[Pages.Count - 1].UsedNonces.TestEventFlow(new ModelProcessor(x1, y1, x2, y2, comment, properties));
        }

        internal CopyInput BuildCtor(TPdfSignature signature)
        {
            // TileData.FromServiceXml chooses the page index from the signature and the page
            // count.
            int pageIndex = TileData.FromServiceXml(signature, Pages.Count);
            return Pages[pageIndex];
        }

        /// <summary>
        /// Assigns a StructParents number to the last page only once; a second call for the same
        /// page does nothing. The first page gets 0 and the next gets 1. With no pages, the list
        /// index is -1 and the access throws.
        /// </summary>
        internal void ParseHundreds()
        {
            CopyInput lastPage = Pages[Pages.Count - 1];
            if (lastPage.TxtUsername >= 0)
                return;

            lastPage.TxtUsername = GlobalMembers;
            GlobalMembers++;
        }

        /// <summary>
        /// Number of pages added so far.
        /// </summary>
        public int yafb1ad19f3dc4f8b9c3390ad4dbf4ece
        {
            get
            {
                return Pages.Count;
            }
        }

        /// <summary>
        /// Sets NotSpecified on the most recently added page.
        /// </summary>
        internal void GetRouteInfo(int value)
        {
            Pages[Pages.Count - 1].NotSpecified = value;
        }
    }
}
