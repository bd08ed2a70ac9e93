/*
 * Keeps a list of SortTypeFlag items and reports each item placed or dropped to subclasses through
 * the RequestImage and ToBufferPool hooks. LoBounds records whether the list is known to be
 * sorted. StartEditing sorts on demand before a binary search, and WriteToSync appends converted
 * items from another instance. The remaining members sum values over, or forward calls to, every
 * non-null item.
 */
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter

{
    internal class TypeTreeNode<T> : CV_ptrtype where T: SortTypeFlag

    {
        /// <summary>
        /// Starts true because an empty list is sorted; IsEquals and the indexer setter clear it,
        /// and TestQuantize sets it again.
        /// </summary>
        protected bool LoBounds;
        private List<T> WordNavigator;

        internal TypeTreeNode()
        {
            LoBounds = true;
            WordNavigator = new List<T>();
        }

        internal void IsEquals(T PreProperty)
        {
            WordNavigator.Add(PreProperty);
            // The hook gets the new item's index, which is the last one.
            RequestImage(PreProperty, Permanant - 1);
            if (LoBounds) LoBounds = false;
        }

        internal void ParseProperty(int CopyId, T AddressExample)
        {
            // Items after CopyId move up one place without any hook being called for them.
            WordNavigator.Insert(CopyId, AddressExample);
            RequestImage(AddressExample, CopyId);
        }

        protected void ResolveTypeOf(T Firstname, int AssertUser)
        {
            // A replaced non-null item is reported to ToBufferPool before the new one is stored
            // and reported; null is allowed on either side.
            if (WordNavigator[AssertUser] != null) ToBufferPool(WordNavigator[AssertUser], AssertUser);
            WordNavigator[AssertUser] = Firstname;
            LoBounds = false;
            if (Firstname != null) RequestImage(Firstname, AssertUser);
        }

        internal T this[int ShowMinButton]
        {
            get { return WordNavigator[ShowMinButton]; }
            set { ResolveTypeOf(value, ShowMinButton); }
        }

        internal virtual void GeoNearAs(int IsNonVariant)
        {
            // ToBufferPool runs while the index still names the item, and it runs even when the
            // slot holds null.
            ToBufferPool(WordNavigator[IsNonVariant], IsNonVariant);
            WordNavigator.RemoveAt(IsNonVariant);
        }

        /// <summary>
        /// Empty hooks: a subclass overrides RequestImage to react to an item stored at an index,
        /// and ToBufferPool to react to one leaving it.
        /// </summary>
        internal virtual void RequestImage(T IsDefaultValue, int OutputFiles)
        { }


        internal virtual void ToBufferPool(T StrokeText, int PathResolver)
        { }

        internal int Permanant
        {
            get { return WordNavigator.Count; }
        }

        public virtual void NotifyExited()
        {
            // Every item, null or not, is reported to ToBufferPool, last index first, before the
            // list is emptied.
            for (int i = Permanant - 1; i >= 0; i--) ToBufferPool(WordNavigator[i], i);
            WordNavigator.Clear();
        }

        internal virtual void TestQuantize()
        {
            WordNavigator.Sort();
            LoBounds = true;
        }

        internal void CallReadValue()
        {
            if (!LoBounds) TestQuantize();
        }

        internal bool StartEditing(T IsVariadic, ref int TypExpression)
        {
            if (!LoBounds) TestQuantize();

            // TypExpression becomes the match index or the insertion point: searching 5 in 2, 4, 7
            // returns false with 2.
            TypExpression = WordNavigator.BinarySearch(0, WordNavigator.Count, IsVariadic, null);
            bool Result = TypExpression >= 0;

            if (TypExpression < 0) TypExpression = ~TypExpression;
            return Result;
        }

        protected virtual T WriteBson(T AssetFilenames, GacInterop PageRanges)
        {
            return (T)SortTypeFlag.TimerElapsed(AssetFilenames, PageRanges);
        }

        internal virtual void WriteToSync(TypeTreeNode<T> OmitRootObject, GacInterop AnythingElse)
        {
            // Copying an instance into itself is reported with ErrInternal, since the loop
            // re-reads the source's Permanant, which would grow with every Add.
            if (OmitRootObject != null && OmitRootObject.WordNavigator == WordNavigator) TextEditor.InvocableRule2(XlsErr.ErrInternal);

            if (OmitRootObject != null)
            {
                // Capacity is raised once before the appends, and the list is marked unsorted.
                // Each source item is converted by WriteBson through SortTypeFlag.TimerElapsed
                // before being added and reported.
                WordNavigator.Capacity += OmitRootObject.Permanant;
                LoBounds = false;
                for (int i = 0; i < OmitRootObject.Permanant; i++)
                {
                    T NewBookmark = WriteBson(OmitRootObject[i], AnythingElse);
                    WordNavigator.Add(NewBookmark);
                    RequestImage(NewBookmark, Permanant - 1);
                }
            }
        }

        internal virtual long FetchResponse
        {
            get
            {
                // Sums DrawBorder over the non-null items in an int and widens the total to long
                // only on return.
                int Result = 0;
                for (int i = Permanant - 1; i >= 0; i--)
                {
                    T Cur = WordNavigator[i];
                    if (Cur != null) Result += Cur.DrawBorder();
                }
                return Result;
            }
        }

        internal virtual long IsCData
        {
            get
            {
                int Sz = 0;
                for (int i = Permanant - 1; i >= 0; i--)
                {
                    T Cur = WordNavigator[i];
                    if (Cur != null) Sz += Cur.NotFinalComma();
                }
                return Sz;
            }
        }

        public virtual void CheckFloat(LeafCmplx128 Substitution, JoinConfig CorAppDomain2, int MetadataName)
        {
            // Passes the same three arguments to each non-null item in index order.
            int Count = WordNavigator.Count;
            for (int i = 0; i < Count; i++)
            {
                T Cur = WordNavigator[i];
                if (Cur != null) Cur.ReloadLoaded(Substitution, CorAppDomain2, MetadataName);
            }
        }

        public virtual void TestPopFirst(OPWrapper2 RegisterMap, int Databases, LogEvent OriginalEvent)
        {
            int Count = WordNavigator.Count;
            for (int i = 0; i < Count; i++)
            {
                T Cur = WordNavigator[i];
                if (Cur != null) Cur.TestMySql51(RegisterMap, Databases, OriginalEvent);
            }
        }
    }
}
