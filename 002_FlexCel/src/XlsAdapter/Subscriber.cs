/*
 * Keeps a list of BinContainer items, a cap (MinusRole) on how many are written, and a flag
 * recording whether the list is sorted. Writing sorts the list, then emits a header and one block
 * per item, and size estimates use the same capped count. A null range means the whole list. A
 * non-null range goes through the overridable OnNameChanged, which picks a start index and a
 * count.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class Subscriber<T> : SubClass where T : BinContainer
    {
        #region Variables
        protected int MinusRole;
        protected int ImageHeight;

        /// <summary>
        /// True only right after a sort. It starts false, and replacing an item through the indexer
        /// clears it.
        /// </summary>
        protected bool FirstEventId;
        protected List<T> CloudOwnerSync;
        #endregion

        #region Interface

        public abstract void MoreSpecific(int IsOther, int ParentContext, int NumberScanned, bool ProfileValues);

        #endregion

        #region Public Methods
        /// <summary>
        /// Search probe for OnStop. It starts null, so it must be assigned before OnStop is called,
        /// or that call throws.
        /// </summary>
        protected T RegularLog = null;
        internal Subscriber(int InLock)
        {
            MinusRole = InLock;
            FirstEventId = false;
            CloudOwnerSync = new List<T>();
        }

        protected void ScaleScalar(T MessageId, int AdditionalInfo)
        {

            CloudOwnerSync[AdditionalInfo] = MessageId;
            FirstEventId = false;

        }

        internal T this[int IDoWork]
        {
            get
            {
                return CloudOwnerSync[IDoWork];
            }
            set
            {
                ScaleScalar(value, IDoWork);
            }
        }

        public BinContainer GetRefValue(int InheritsType)
        {
            return CloudOwnerSync[InheritsType];
        }

        public int WriteToAsync()
        {
            return CloudOwnerSync.Count;
        }

        /// <summary>
        /// Count capped at MinusRole: with a cap of 1000 and 1200 items this gives 1000, and with
        /// 300 items it gives 300.
        /// </summary>
        public int MyHandler()
        {
            if (CloudOwnerSync.Count >= MinusRole)
            {
                return MinusRole;
            }
            return CloudOwnerSync.Count;
        }

        public bool ParseReference()
        {
            return CloudOwnerSync.Count > MinusRole;
        }

        #region I
        internal void Search1()
        {
            CloudOwnerSync.Clear();
        }

        internal void IsMetastream()
        {
            CloudOwnerSync.Sort();
            FirstEventId = true;
        }

        internal bool OnStop(int AccountKey, ref int IntoKeyword)
        {
            if (!FirstEventId) IsMetastream();

            // Only the probe's key is set. BinarySearch with a null comparer uses the default
            // comparer, and on a miss the complement gives the insertion index.
            RegularLog.IsResuming = AccountKey;
            IntoKeyword = CloudOwnerSync.BinarySearch(0, CloudOwnerSync.Count, RegularLog, null);
            bool Found = IntoKeyword >= 0;
            if (!Found) IntoKeyword = ~IntoKeyword;
            return Found;
        }
        #endregion

        #region Private Methods

        private void DefaultFor(EntityDTO ReadCallCount, OwinConstants HoistedReturn, int ChildrenTokens, int Value2fff)
        {

            if (Value2fff > 0)
            {
                IsMetastream();
                var TotalCount = Value2fff;
                // Both the length 2 + n * Partitions and the count are cast to ushort, so they
                // must fit in 16 bits.
                ReadCallCount.IsDelegate((ushort)ImageHeight, (ushort)(2 + Value2fff * BinContainer.Partitions));
                ReadCallCount.OnCreating((ushort)TotalCount);
                // Items are read from ChildrenTokens through ChildrenTokens + Value2fff - 1 of the
                // freshly sorted list, so the start index refers to sorted order.
                for (int i = ChildrenTokens; i < ChildrenTokens + Value2fff; i++)
                {
                    ReadCallCount.IsLoginRequest(((T)CloudOwnerSync[i]).AlterChain(), BinContainer.Partitions);
                }

            }
        }

        protected virtual void OnNameChanged(TXlsCellRange IsTryCast, ref int LastTag, ref int FormValues)
        {
            IsMetastream();
            // The base version sorts and returns LastTag -1 but leaves FormValues at 0. Callers
            // then write nothing and estimate 0 unless an override sets a count.
            LastTag = -1;
        }
        #endregion

        #region Internal Methods
        internal static long ClassFinish(int Value5)
        {
            // For n items the result is 6 + n * Partitions, and exactly 0 when there are none,
            // which matches DefaultFor writing nothing for 0 items.
            if (Value5 == 0) return 0;
            return 6 + Value5 * BinContainer.Partitions;
        }

        internal void GetParameters(EntityDTO IntProperty, OwinConstants AutoScroll, TXlsCellRange CurrentObject)
        {
            if (CurrentObject == null)
            {
                MatchSingle(IntProperty, AutoScroll);
            }
            else
            {
                InvokeCancel(IntProperty, AutoScroll, CurrentObject);
            }
        }

        internal void MatchSingle(EntityDTO WindowSettings, OwinConstants IsPublic)
        {
            if (WriteToAsync() > MinusRole)
            {
                // With UploadScript set, ErrTooManyPageBreaks goes to LeafLong.SeatGrid. Otherwise
                // the overflow is only traced, and MyHandler's capped count is written.
                if (IsPublic.UploadScript) LeafLong.SeatGrid(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled) FlexCelTrace.Unpublish(new TXlsTooManyPageBreaksError(LeafLong.GetRequestId(XlsErr.ErrTooManyPageBreaks), WindowSettings.Placement));
            }
            DefaultFor(WindowSettings, IsPublic, 0, MyHandler());
        }

        internal void InvokeCancel(EntityDTO TheImage, OwinConstants Models, TXlsCellRange ClassName)
        {
            int LastTag = 0;
            int FormValues = 0;

            OnNameChanged(ClassName, ref LastTag, ref FormValues);

            if (FormValues > MinusRole)
            {
                // With UploadScript set, the error goes to LeafLong.SeatGrid; otherwise the count
                // is clamped to MinusRole. The trace records the overflow in both cases.
                if (Models.UploadScript) LeafLong.SeatGrid(XlsErr.ErrTooManyPageBreaks);
                else FormValues = MinusRole;
                if (FlexCelTrace.Enabled) FlexCelTrace.Unpublish(new TXlsTooManyPageBreaksError(LeafLong.GetRequestId(XlsErr.ErrTooManyPageBreaks), TheImage.Placement));
            }
            DefaultFor(TheImage, Models, LastTag, FormValues);
        }

        internal long AddPluralRule(TXlsCellRange DefaultClosed)
        {
            if (DefaultClosed == null) return BatchImpl();
            return GetMaxOf(DefaultClosed);
        }

        internal long BatchImpl()
        {
            return ClassFinish(MyHandler());
        }

        internal long GetMaxOf(TXlsCellRange ContainerType)
        {
            int LastTag = 0;
            int FormValues = 0;
            OnNameChanged(ContainerType, ref LastTag, ref FormValues);

            // Size estimation clamps silently, with no error or trace, giving the same count that
            // InvokeCancel writes.
            if (FormValues > MinusRole)
            {
                FormValues = MinusRole;
            }
            return ClassFinish(FormValues);
        }
        #endregion
        #endregion
    }
}
