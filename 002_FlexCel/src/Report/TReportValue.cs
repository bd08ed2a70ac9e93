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
        internal int Referenced;
        internal int Dragging;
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
        internal int BufferPtr;
        internal int IsSubscribed;
        [Borrower]
        internal ExcelFile Xls;
        [Borrower]
        internal TDeferredActionList DeferredActions;
        [Borrower]
        internal TFormatRangeList MethodPtr;
        [Borrower]
        internal TFormatRangeList CharsRest;

        internal TReportValue()
        {
            Clear();
            DeferredActions = null;
            MethodPtr = null;
            CharsRest = null;
            Xls = null;

        }

        internal TReportValue(NewTypeContext currentFormula)
            : this()
        {
            this.FormulaContext = currentFormula;
        }

        internal void Clear()
        {
            BufferPtr = -1;
            IsSubscribed = -1;
            XF = -1;
            RowFormat = null;
            ColFormat = null;
            Value = null;
            ValueType = TValueType.Comment;
            Referenced = 0;
            Dragging = 0;
            Image = null;
            IsFormula = false;
            HtmlMode = THtmlMode.Default;
        }
    }
}
