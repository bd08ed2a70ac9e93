using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Alias("Object", "TReportValue")]
    internal class TReportValue
    {
        internal int DefaultMember;
        internal TConfigFormat CurSize;
        internal TConfigFormat TokenCookieKey;
        internal object Value;
        internal TValueType ValueType;
        internal int Referenced;
        internal int Dragging;
        [Borrower]
        internal StdAdoDelegate ApplicationXml;
        [Borrower]
        internal RopeCacheEntry DummyNamespace;
        [Borrower]
        internal TImageSize ImageSize;
        internal bool MathContextVar;
        internal bool RoomsPerFloor;
        internal bool EventXml;
        internal THtmlMode EventPtr;
        [Borrower]
        internal TAutofitInfo FAddrTaken;
        [Borrower]
        internal NewTypeContext TestTemplate;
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
            GetPackages();
            DeferredActions = null;
            MethodPtr = null;
            CharsRest = null;
            Xls = null;

        }

        internal TReportValue(NewTypeContext currentFormula)
            : this()
        {
            this.TestTemplate = currentFormula;
        }

        internal void GetPackages()
        {
            BufferPtr = -1;
            IsSubscribed = -1;
            DefaultMember = -1;
            CurSize = null;
            TokenCookieKey = null;
            Value = null;
            ValueType = TValueType.Comment;
            Referenced = 0;
            Dragging = 0;
            ApplicationXml = null;
            EventXml = false;
            EventPtr = THtmlMode.Default;
        }
    }
}
