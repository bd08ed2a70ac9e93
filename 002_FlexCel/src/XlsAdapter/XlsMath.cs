/*
 * Holds a capped, sortable list of fixed-size items and writes it as one record, or measures that
 * record. DomainImplB keeps the items with a limit UserStreamAcl. It sorts them lazily, using
 * PagesUsed to remember whether the order is still valid, and finds keys by binary search through
 * a probe item. Whole-list writes go through TestDistinctId, and range writes go through
 * NDCBottomTest and the JobAdded hook that derived classes override. Each writing path has a
 * matching size path under GetThreeArgs. Collection wraps a TProtection and answers password
 * queries, returning neutral values when no protection object is present.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591


namespace FlexCel.XlsAdapter
{
    #region Domains
    internal abstract class DomainImplB<T>: FlexCel.Core.LineStringData where T:CommentBug
    {
        #region Constructor
        protected int UserStreamAcl;
        protected int Hypothesis;

        protected bool PagesUsed;
        /// <summary>
        /// This probe item is not set here; a derived class must assign it before Rulesets runs,
        /// because Rulesets writes the search key into it.
        /// </summary>
        protected T NumberToGet;
        protected List<T> DoNothing;

        internal DomainImplB(int Size)
        {
            UserStreamAcl = Size;
            PagesUsed = false;

            DoNothing = new List<T>();
        }

        #endregion

        #region Private methods

        public abstract void GetTables(int Index1, int Index2, int Count, bool Flag);

        protected void ItemStar2(T value, int index)
        {
            // Replacing an item may break the order, so the next search sorts again.
            DoNothing[index] = value;
            PagesUsed = false;
        }

        #endregion

        #region Public methods
        #region ICollection

        internal T this[int index]
        {
            get
            {
                return DoNothing[index];
            }
            set
            {
                ItemStar2(value, index);
            }
        }


        public CommentBug SetIsUsed(int index)
        {
            return (CommentBug) DoNothing[index];
        }

        public int IsLoadAddress()
        {
            return DoNothing.Count;
        }

        public int ConverterList()
        {
            // Returns the smaller of the item count and the limit, which is the number actually
            // written.
            if (DoNothing.Count >= UserStreamAcl) return UserStreamAcl;
            return DoNothing.Count;
        }

        public bool ExtractOrderBy()
        {
            return DoNothing.Count > UserStreamAcl;
        }

        internal void IsUnfixed()
        {
            DoNothing.Clear();
        }
        #endregion

        internal void ReleaseLease()
        {
            DoNothing.Sort();
            PagesUsed = true;
        }

        internal bool Rulesets(int Key, ref int Index)
        {
            if (!PagesUsed) ReleaseLease();
            NumberToGet.HasLoadError = Key;
            // A null comparer makes BinarySearch use T's default comparison. A miss returns the
            // complement of the insertion point, which is flipped back so Index is always usable
            // for an insert.
            Index = DoNothing.BinarySearch(0, DoNothing.Count, NumberToGet, null);

            bool Exact = Index >= 0;
            if (Index < 0) Index = ~Index;
            return Exact;
        }

        #endregion

        #region Private Methods
        private void WriteItems(LeafCmplx64 DataStream, MarkerBookmark SaveData, int First, int Count)
        {
            if (Count > 0)
            {
                ReleaseLease();
                int ItemCount = Count;

                // The record size is 2 bytes for the count plus RootElement bytes per item. Each
                // SetIsAssigned result is written as exactly RootElement bytes.
                DataStream.AllTriggers((ushort)Hypothesis, (ushort)(sizeof(ushort) + Count * CommentBug.RootElement));
                DataStream.DefineParam((ushort)ItemCount);

                for (int i = First; i < First + Count; i++)
                {
                    DataStream.UnApply(DoNothing[i].SetIsAssigned(), CommentBug.RootElement);
                }

            }
        }

        protected virtual void JobAdded(TXlsCellRange CellRange, ref int First, ref int Count)
        {
            ReleaseLease();
            // The base version selects nothing: Count stays at the 0 its callers pass in, so no
            // record is written.
            First = -1;
        }


        internal static long CommitNext(int Count)
        {
            if (Count == 0) return 0;
            // Zero items give zero size, matching WriteItems, which writes nothing. Otherwise the
            // size is 4 bytes more than the size passed to AllTriggers.
            return 6 + Count * CommentBug.RootElement;
        }
        #endregion

        #region Xls


        internal void BuildMessage(LeafCmplx64 DataStream, MarkerBookmark SaveData, TXlsCellRange CellRange)
        {
            if (CellRange == null)
            {
                TestDistinctId(DataStream, SaveData);
                return;
            }

            NDCBottomTest(DataStream, SaveData, CellRange);

        }

        #region XLS

        internal void TestDistinctId(LeafCmplx64 DataStream, MarkerBookmark SaveData)
        {
            if (IsLoadAddress() > UserStreamAcl)
            {
                // When IsNotPublic is false, the overflow is only traced, and the list is still
                // cut to UserStreamAcl items.
                if (SaveData.IsNotPublic)
                    CurvesData.EnsureValue(XlsErr.ErrTooManyPageBreaks);

                if (FlexCelTrace.Enabled)
                    FlexCelTrace.TestSkip(new TXlsTooManyPageBreaksError(CurvesData.SetSortOrder(XlsErr.ErrTooManyPageBreaks), DataStream.AXFormats));
            }

            WriteItems(DataStream, SaveData, 0, ConverterList());
        }


        internal void NDCBottomTest(LeafCmplx64 DataStream, MarkerBookmark SaveData, TXlsCellRange CellRange)
        {
            int First = 0;
            int Count = 0;
            JobAdded(CellRange, ref First, ref Count);

            if (Count > UserStreamAcl)
            {
                if (SaveData.IsNotPublic)
                    CurvesData.EnsureValue(XlsErr.ErrTooManyPageBreaks);
                else
                    Count = UserStreamAcl;

                if (FlexCelTrace.Enabled)
                    FlexCelTrace.TestSkip(new TXlsTooManyPageBreaksError(CurvesData.SetSortOrder(XlsErr.ErrTooManyPageBreaks), DataStream.AXFormats));
            }
            WriteItems(DataStream, SaveData, First, Count);
        }

        #endregion

        #endregion
        #region XlsRenderer

        internal long GetThreeArgs(TXlsCellRange CellRange)
        {
            if (CellRange == null) return ExecuteAsGet();
            return NotOutputJson2(CellRange);
        }

        internal long ExecuteAsGet()
        {
            return CommitNext(ConverterList());
        }

        internal long NotOutputJson2(TXlsCellRange CellRange)
        {

            int First = 0;
            int Count = 0;
            JobAdded(CellRange, ref First, ref Count);

            if (Count > UserStreamAcl)
            {
                // The size path always caps the count silently, as the lenient write path does.
                Count = UserStreamAcl;
            }

            return CommitNext(Count);
        }

        #endregion
    }

    #endregion
    #region Collection
    internal class Collection
    {
        private FlexCel.Core.TProtection Wrapper;
        internal string BaseUrl;
        internal TBlackWhiteMode DataStore;
        internal int CHECKED;

        internal Collection(FlexCel.Core.TProtection Protection)
        {
            Wrapper = Protection;
            if (Wrapper == null)
                BaseUrl = string.Empty;
            else
                BaseUrl = Wrapper.OpenPassword;
        }

        internal int RemapNormal()
        {
            if (DataStore == null) return 0;
            return DataStore.AddSourceFile();
        }

        public FlexCel.Core.ExcelFile LineTotal
        {
            get
            {
                if (Wrapper == null) return null;
                return Wrapper.Behaviors;
            }
        }

        public void PushNewItem(FlexCel.Core.OnPasswordEventArgs e)
        {
            if (Wrapper == null) return;

            Wrapper.ConvertImport(e);
        }

        public bool HandleWShown()
        {
            if (Wrapper == null) return false;

            return Wrapper.AssignedOnPassword();
        }
    }
    #endregion
}
