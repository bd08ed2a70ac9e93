/*
 * Holds the per-cell result that report tags write into: the value and its type, formats, image,
 * position and fit settings, flags, and references to shared objects such as the workbook, the
 * deferred-action list and the format-range lists. One instance is passed through the tag
 * handlers, and Clear resets only the value-related fields between uses.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Alias("Object", "TReportValue")]
    internal class TReportValue
    {
        internal int XF;
        internal TConfigFormat RowFormat;
        internal TConfigFormat ColFormat;
        internal object Value;
        internal TValueType ValueType;
        internal int ExpandColOffset;
        internal int ExpandColCount;
        [Borrower]
        internal StdAdoDelegate Image;
        [Borrower]
        internal RopeCacheEntry HyperLink;
        [Borrower]
        internal TImageSize ImageSize;
        internal bool DeleteImage;
        internal bool SwapChartSeries;
        internal bool IsFormula;
        internal THtmlMode HtmlMode;
        [Borrower]
        internal TAutofitInfo Autofit;
        [Borrower]
        internal NewTypeContext FormulaContext;
        internal int AutoPageBreaksPercent;
        internal int AutoPageBreaksScale;
        [Borrower]
        internal ExcelFile Xls;
        [Borrower]
        internal TDeferredActionList DeferredActions;
        [Borrower]
        internal TFormatRangeList ColFormatRanges;
        [Borrower]
        internal TFormatRangeList RowFormatRanges;

        /// <summary>
        /// Clear does not touch the deferred-action list, the format-range lists or the workbook,
        /// so the constructor nulls them itself.
        /// </summary>
        internal TReportValue()
        {
            Clear();
            DeferredActions = null;
            ColFormatRanges = null;
            RowFormatRanges = null;
            Xls = null;

        }

        /// <summary>
        /// Runs the parameterless constructor first, then attaches the context that
        /// TTagValue.Evaluate uses for its entries; without a context those entries are skipped.
        /// </summary>
        internal TReportValue(NewTypeContext currentFormula)
            : this()
        {
            this.FormulaContext = currentFormula;
        }

        /// <summary>
        /// Sets XF and both page-break settings to -1, not 0, and ValueType to Comment. HyperLink,
        /// ImageSize, DeleteImage, SwapChartSeries, Autofit and the borrowed references keep their
        /// values across a Clear.
        /// </summary>
        internal void Clear()
        {
            AutoPageBreaksPercent = -1;
            AutoPageBreaksScale = -1;
            XF = -1;
            RowFormat = null;
            ColFormat = null;
            Value = null;
            ValueType = TValueType.Comment;
            ExpandColOffset = 0;
            ExpandColCount = 0;
            Image = null;
            IsFormula = false;
            HtmlMode = THtmlMode.Default;
        }
    }
}
