/*
 * Keeps a list of items that is sorted only when needed and written as one record, with the
 * written count capped at MdStatic. Replacing an item clears the sorted flag, and AsSingleLine,
 * OnCreated and Minimum sort again before they search or write. GetParser writes either the whole
 * list or the subrange a subclass chooses in Minimum. CreateForLine returns a byte size for the
 * same choice, always capped at MdStatic.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class DtoSubObject<T> : MvxTraceLevel where T : CharRope
{
        /// <summary>
        /// Largest number of items written; a longer list is reported as too many page breaks.
        /// </summary>
        protected int MdStatic;
		    /// <summary>
		    /// Written as the first header value in OnCreated.
		    /// </summary>
		    protected int Century;
        /// <summary>
        /// True while IsAuthorized is known to be sorted; any replacement clears it.
        /// </summary>
        protected bool FPrivate;
        /// <summary>
        /// Reusable search key for AsSingleLine. It must be assigned before that method runs,
        /// because its Uppercase field is overwritten there.
        /// </summary>
        protected T AwaitingStx;
        protected List<T> IsAuthorized;

        public abstract void GenerateKind(int HomePath, int ReadBufferFull, int IsRejected, bool PrecedingQuery);

        internal DtoSubObject(int TimeMillis)
        {
            MdStatic = TimeMillis;
            FPrivate = false;
            IsAuthorized = new List<T>();
        }

        protected void GetPart(T StrokeText, int CartSuppliers)
        {
            IsAuthorized[CartSuppliers] = StrokeText;
            FPrivate = false;
        }

        internal T this[int Information]
        {
            get { return (T)IsAuthorized[Information]; }

            set { GetPart(value, Information); }
        }

        public CharRope BalanceLeft(int sourceSize) { return (CharRope)IsAuthorized[sourceSize];}

        public int GetSomeValue()
        {
            return IsAuthorized.Count;
        }

        public int CanPromoteTo()
        {
            // Number of items that will be written: the count, capped at MdStatic.
            return (IsAuthorized.Count < MdStatic ? IsAuthorized.Count : MdStatic);
        }
        public bool MergeLiterals()
        {
            return IsAuthorized.Count > MdStatic;
        }

        internal void CultureService() { IsAuthorized.Clear(); }

        internal void ChildRulesTest() { IsAuthorized.Sort(); FPrivate = true; }

        /// <summary>
        /// Does a binary search using T's default ordering, after setting the key's Uppercase to
        /// GenderEnum. IsPositive receives the match index, or the insertion point when there is no
        /// match. For example, searching 6 in 2, 5, 9 makes BinarySearch return ~2, which becomes
        /// 2.
        /// </summary>
        internal bool AsSingleLine(int GenderEnum, ref int IsPositive)
        {
            if (!FPrivate) ChildRulesTest();

            AwaitingStx.Uppercase = GenderEnum;
            IsPositive = IsAuthorized.BinarySearch(0, IsAuthorized.Count, AwaitingStx, null);

            bool ret = IsPositive >= 0;
            if (IsPositive < 0) IsPositive = ~IsPositive;
            return ret;
        }

        /// <summary>
        /// Writes LogOutput items, each IsVerbatim bytes long, starting at OnSerializing, after a
        /// header and a 16-bit count. Nothing at all is written when the count is zero. The value 2
        /// + count * IsVerbatim passed to TryGetType covers the count field plus the items.
        /// </summary>
        private void OnCreated(WidgetId WrappedProxy, HtmlParser MyProperty, int OnSerializing, int LogOutput)
        {
            if (LogOutput > 0)
            {
                ChildRulesTest();
                                                  
                int num = LogOutput;
                WrappedProxy.TryGetType((ushort)Century, (ushort)(2 + LogOutput * CharRope.IsVerbatim));
                WrappedProxy.SetValidator((ushort)num);
                for(int i = OnSerializing; i < OnSerializing + LogOutput; i++)
                {
                    WrappedProxy.LoadStopped(IsAuthorized[i].NoSemiColon3(), CharRope.IsVerbatim);
                }
            }
        }

        /// <summary>
        /// Subclasses pick the first item and the count for a range. This default sorts, returns -1
        /// and leaves the count as the caller set it. Both callers set it to 0, so nothing is
        /// written.
        /// </summary>
        protected virtual void Minimum(TXlsCellRange IsSprite, ref int InstanceType, ref int OriginalString)
        {
            ChildRulesTest();
            InstanceType = -1;
        }

        /// <summary>
        /// Byte size of the record for LockTime items: 4 more than the body length OnCreated passes
        /// to TryGetType. It is 0 for an empty list because OnCreated then writes nothing.
        /// </summary>
        internal static long UnFrameData(int LockTime)
        {
            if (LockTime == 0) return 0;
            return 6 + LockTime * CharRope.IsVerbatim;
        }

        internal void GetParser(WidgetId TableEndpoint, HtmlParser DisplayFlags, TXlsCellRange UseDBLocks)
        {
            if (UseDBLocks == null)
            {
                SetAnchor(TableEndpoint, DisplayFlags);
            }
            else
            {
                HighlightUpTo(TableEndpoint, DisplayFlags, UseDBLocks);
            }
        }

        internal void SetAnchor(WidgetId HasChildren, HtmlParser IsInProgress)
        {
            if (GetSomeValue() > MdStatic)
            {
                // In SystemCore mode an over-long list raises ErrTooManyPageBreaks. Otherwise only
                // a trace warning is issued, and CanPromoteTo caps the write.
                if (IsInProgress.SystemCore) FragmentData.StartListening(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled)
                    FlexCelTrace.WarningDisable(new TXlsTooManyPageBreaksError(FragmentData.TestFirebird(XlsErr.ErrTooManyPageBreaks), HasChildren.InitialCatalog));

            }
            OnCreated(HasChildren, IsInProgress, 0, CanPromoteTo());
        }

        internal void HighlightUpTo(WidgetId WebSiteName, HtmlParser Postal, TXlsCellRange Producers)
        {
            int iniPage = 0, numberOfPages = 0;
            Minimum(Producers, ref iniPage, ref numberOfPages);

            // Unlike SetAnchor, this code caps the count only outside SystemCore mode, which is
            // the case where the error is not raised.
            if (numberOfPages > MdStatic)
            {
                if (Postal.SystemCore) FragmentData.StartListening(XlsErr.ErrTooManyPageBreaks);
                else
                    numberOfPages = MdStatic;
                if (FlexCelTrace.Enabled)
                    FlexCelTrace.WarningDisable(new TXlsTooManyPageBreaksError(FragmentData.TestFirebird(XlsErr.ErrTooManyPageBreaks), WebSiteName.InitialCatalog));

            }
            OnCreated(WebSiteName, Postal, iniPage, numberOfPages);
        }

        /// <summary>
        /// Size counterpart of GetParser: a null range means the whole list.
        /// </summary>
        internal long CreateForLine(TXlsCellRange CalendarBase)
        {
            if (CalendarBase == null) return UseMockAdapter();
            return EqualsAny(CalendarBase);
        }

        internal long UseMockAdapter()
        {
            return DtoSubObject<T>.UnFrameData(CanPromoteTo());
        }

        internal long EqualsAny(TXlsCellRange ForToken)
        {
            int iniPage = 0, numberOfPages = 0;
            Minimum(ForToken, ref iniPage, ref numberOfPages);

            // The size is always capped here, whatever the SystemCore mode.
            if (numberOfPages > MdStatic)
            {
                numberOfPages = MdStatic;
            }

            return DtoSubObject<T>.UnFrameData(numberOfPages);
        }
    }
}
