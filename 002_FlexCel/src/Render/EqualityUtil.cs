/*
 * Bundles the objects that a chart drawing step shares: the workbook, canvas, chart, three
 * rectangles, a SearchPane, a ProviderHelper, an options array and a numeric value. It also builds
 * an EmittedEvent from that value.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class EqualityUtil
    {

        [Borrower]
        protected ExcelFile isPartOf;
        [Borrower]
        protected CV_CFL_DATA isValidCss;
        [Borrower]
        internal ExcelChart cleanupObserver;
        internal TUIRectangle want, hasMsgBox, promptAddress;
        [Borrower]
        protected SearchPane encoderDependency;
        internal TChartOptions[] signature;
        [Borrower]
        protected ProviderHelper lastExportTitle;
        protected double offsetSource;
        protected EmittedEvent fileId;
        protected readonly bool SortById;

        /// <summary>
        /// mapReader is kept in offsetSource and is also passed with sortRecords to the new
        /// EmittedEvent, so both start from the same number. sortRecords is not stored anywhere
        /// else. shouldSubmit fixes SortById for the life of the object.
        /// </summary>
        internal EqualityUtil(SearchPane sequenceArguments, ExcelFile foregroundSender, CV_CFL_DATA foregroundText, ExcelChart foregroundPeer, TUIRectangle elementIds, TUIRectangle cycleToken, TUIRectangle eventUrl, ProviderHelper foregroundSize, double mapReader, TChartOptions[] foregroundHighlighted, bool sortRecords, bool shouldSubmit)
        {
            encoderDependency = sequenceArguments;
            isValidCss = foregroundText;
            cleanupObserver = foregroundPeer;
            want = elementIds;
            hasMsgBox = cycleToken;
            promptAddress = eventUrl;
            isPartOf = foregroundSender;
            lastExportTitle = foregroundSize;
            offsetSource = mapReader;
            signature = foregroundHighlighted;
            fileId = new EmittedEvent(mapReader, sortRecords);
            SortById = shouldSubmit;
        }
    }
}
