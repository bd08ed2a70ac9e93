/*
 * Keeps a list of items that is sorted lazily and written as one record: a count followed by
 * entries of SqlBlobStorage.VimData bytes each. Setting an item marks the list unsorted, and
 * sorting happens again before binary searches and before writing. The number written is capped at
 * MaxHistory. When more items are present, ReduceProduct.DoClose is called if est.PreProperty is
 * set, otherwise the output is cut to the cap, and a trace entry is logged when tracing is on. The
 * size methods apply the same cap, so their result matches what the write methods emit.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class GuessFileType<T> : NullHttp
        where T : SqlBlobStorage
    {

        /// <summary>
        /// Cap on the number of entries written. TestSerializeB and ToOrdinal compare against it
        /// too.
        /// </summary>
        protected int MaxHistory;
        /// <summary>
        /// Record id passed to FormatValue. It is not assigned in this class.
        /// </summary>
        protected int IsEndOfFile;

        /// <summary>
        /// True while RootProperty is known to be sorted. DocumentBody clears it and GenerateArgs
        /// sets it.
        /// </summary>
        protected bool StartArray;
        /// <summary>
        /// Probe item for RemoveBehavior, whose HttpPort is overwritten with the searched key. It
        /// is not assigned in this class, so it must be set before RemoveBehavior runs.
        /// </summary>
        protected T LogsDirectory;
        protected List<T> RootProperty;
        internal GuessFileType(int sidecarVersion)
        {
            this.MaxHistory = sidecarVersion;
            StartArray = false;
            RootProperty = new List<T>();
        }

        protected void DocumentBody(T o, int i)
        {
            RootProperty[i] = o;
            StartArray = false;
        }



        internal T this[int i]
        {
            get
            {

                return RootProperty[i];
            }
            set
            {
                DocumentBody(value, i);
            }
        }

        public abstract void TestMySql50(int rowFirst, int colFirst, int rowLast, bool indexOnly);

        public SqlBlobStorage IsSingular(int i)
        {

            return RootProperty[i];
        }


        /// <summary>
        /// Gets the total number of elements in the PageBreakList. These elements are the exact number of elements apperaring in the file, which
        /// can be different from the number of elements in the Page Break Collection for new sheet types (>5).
        /// </summary>
        public int WriteElements()
        {

            return RootProperty.Count;
        }

        /// <summary>
        /// Gets the total number of elements in the internal sheet collection that will be saveed to file. For new sheet types, this proprty returns the number of elements in the PageBreakCollection (exactly the same as count), for old sheet versions returns the actual number of elements saved to file.
        /// </summary>
        public int TestSerializeB()
        {
            // Smaller of Count and MaxHistory: with MaxHistory 10, 12 items give 10 and 7 items
            // give 7.
            if (RootProperty.Count >= MaxHistory) return MaxHistory;
            return RootProperty.Count;
        }

        public bool ToOrdinal()
        {
            return RootProperty.Count > MaxHistory;
        }




        /// <summary>
        /// Clears the PageBreakList.
        /// </summary>
        internal void GetBlobStorage()
        {
            RootProperty.Clear();
        }

        internal void GenerateArgs()
        {
            RootProperty.Sort();
            StartArray = true;
        }

        internal bool RemoveBehavior(int i, ref int index)
        {
            if (!StartArray) GenerateArgs();

            LogsDirectory.HttpPort = i;
            // Uses the default comparer of T. A negative result is the complement of the insertion
            // point: -2 is ~1, so index becomes 1 and false is returned.
            index = RootProperty.BinarySearch(0, RootProperty.Count, LogsDirectory, null);

            bool result = index >= 0;
            if (index < 0) index = ~index;

            return result;
        }

        private void AsJsonBytes(SortByWrapper decs, RedirectReport codeLastUpdated, int pbl, int ct)
        {
            if (ct > 0)
            {
                // Sorting first makes pbl index into sorted order. Nothing is written when ct is
                // 0, which agrees with Forward2(0) returning 0.
                GenerateArgs();

                int i = ct;

                // Declared length is 2 for the count plus ct entries of VimData bytes each.
                decs.FormatValue((ushort)IsEndOfFile, (ushort)(2 + ct * SqlBlobStorage.VimData));
                decs.GetXPos(unchecked((ushort)i));

                for (int j = pbl; j < pbl + ct; j++)
                {
                    decs.RunUndo(RootProperty[j].TestNotEqual(), SqlBlobStorage.VimData);
                }

            }
        }

        protected virtual void MakeArrayType( TXlsCellRange cellrange, ref int firstraw, ref int lastPos)
        {
            GenerateArgs();
            // The base version only sorts and sets firstraw to -1. It leaves lastPos as the caller
            // passed it, which is 0 in both callers here, so nothing is written or counted. An
            // override chooses the slice for the range.
            firstraw = -1;
        }

        internal static long Forward2(int count)
        {

            if (count == 0) return 0;
            // The result is 4 more than the 2 + count * VimData length that AsJsonBytes declares.
            return 6 + count * SqlBlobStorage.VimData;
        }

        internal void PeekObject(SortByWrapper stream, RedirectReport est, TXlsCellRange cellrange)
        {
            // A null range means the whole list, written by AddConverter.
            if (cellrange == null)
            {
                AddConverter(stream, est);
                return;
            }

            AppendRecordTo(stream, est, cellrange);
        }

        internal void AddConverter(SortByWrapper stream, RedirectReport est)
        {
            // With MaxHistory 10 and 12 items, only the first 10 sorted items are written, by way
            // of TestSerializeB.
            if (WriteElements() > MaxHistory)
            {
                if (est.PreProperty)
                    ReduceProduct.DoClose(XlsErr.ErrTooManyPageBreaks);

                if (FlexCelTrace.Enabled)
                    FlexCelTrace.LineBreak(new TXlsTooManyPageBreaksError(ReduceProduct.LastIndexOf(XlsErr.ErrTooManyPageBreaks), stream.MailAddress));
            }
            AsJsonBytes(stream, est, 0, TestSerializeB());
        }

        internal void AppendRecordTo(SortByWrapper stream, RedirectReport est, TXlsCellRange cellrange)
        {
            int pbl = 0;
            int ct = 0;
            MakeArrayType( cellrange, ref pbl, ref ct);

            if (ct > MaxHistory)
            {
                // Unlike AddConverter, here the slice count is clamped only when PreProperty is
                // not set.
                if (est.PreProperty)
                    ReduceProduct.DoClose(XlsErr.ErrTooManyPageBreaks);
                else
                    ct = MaxHistory;

                if (FlexCelTrace.Enabled) FlexCelTrace.LineBreak(new TXlsTooManyPageBreaksError(ReduceProduct.LastIndexOf(XlsErr.ErrTooManyPageBreaks), stream.MailAddress));
            }
            AsJsonBytes(stream, est, pbl, ct);
        }

        internal long DispatchByType(TXlsCellRange range)
        {
            if (range == null)
            {
                return TraceMessage();
            }

            return SetJMC(range);
        }

        internal long TraceMessage()
        {
            return Forward2(TestSerializeB());
        }
        internal long SetJMC(TXlsCellRange cellrange)
        {

            int pbl = 0;
            int ct = 0;
            MakeArrayType( cellrange, ref pbl, ref ct);

            // Clamped unconditionally, so the size matches the written data when the output is
            // truncated.
            if (ct > MaxHistory) ct = MaxHistory;

            return Forward2(ct);
        }



    }
}
