/*
 * Keeps a list of records that can be sorted on demand, and calls two hooks whenever an item
 * enters or leaves the list. ProcessQueue runs after an item is added or stored, with its index,
 * and AddJoin runs before an item is replaced or removed. OidGenerator records whether the list is
 * known to be sorted. Appends and replacements clear it, and lookups re-sort before their binary
 * search. Several members loop over every non-null item, to add up sizes or to pass each item to
 * an output routine.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class LayoutParser<T> : DummySource where T :MvxReference
    {
        /// <summary>
        /// True while the list is known to be in sorted order. It starts true because an empty list
        /// is already sorted.
        /// </summary>
        protected bool OidGenerator;
        private List<T> ModelParent;

        internal LayoutParser()
            : base()
        {
            this.OidGenerator = true;
            ModelParent = new List<T>();
        }

        /// <summary>
        /// Appending can break the order, so the sorted flag is cleared; the new item's index is
        /// Following - 1.
        /// </summary>
        internal void RemoveTail(T ActivityType)
        {
            this.ModelParent.Add(ActivityType);
            this.ProcessQueue(ActivityType, this.Following - 1);
            if (OidGenerator) OidGenerator = false;
        }

        /// <summary>
        /// Inserts at the given index and notifies the hook with that index, but leaves the sorted
        /// flag as it is.
        /// </summary>
        internal void IsAccessibleAs(int RequestedScope, T AppVirtualPath)
        {
            this.ModelParent.Insert(RequestedScope, AppVirtualPath);
            ProcessQueue(AppVirtualPath, RequestedScope);
        }

        /// <summary>
        /// A non-null old value gets AddJoin before it is overwritten. Null values are allowed, and
        /// a null new value gets no ProcessQueue call.
        /// </summary>
        protected void GetWindowTitle(T GoToFileReturn, int Capped)
        {
            if (ModelParent[Capped] != null)
                this.AddJoin(ModelParent[Capped], Capped);

            ModelParent[Capped] = GoToFileReturn;
            OidGenerator = false;
            if (GoToFileReturn != null) this.ProcessQueue(GoToFileReturn, Capped);
        }

        internal T this[int MenuOrder]
        {
            get
            {
                 return ModelParent[MenuOrder];        
            }
            set
            {
                GetWindowTitle(value, MenuOrder);
            }
        }

        internal virtual void Duplicate(int Models)
        {
            this.AddJoin(this.ModelParent[Models], Models);
            ModelParent.RemoveAt(Models);
        }


        internal virtual void ProcessQueue(T InsertedText, int IsOnProvider)
        {
			//this method can be overridden when needed.
        }

        internal virtual void AddJoin(T BackTitle, int TheTextBox)
        {
			//this method can be overridden when needed.
        }

        internal int Following
        {
            get
            {
                return this.ModelParent.Count;
            }
        }


        public virtual void ResolveMember()
        {
            // Items are released from last to first, and the list is cleared only after every item
            // has had its AddJoin call.
            for (int i = this.Following - 1; i>=0; i--) this.AddJoin(ModelParent [i], i);
            ModelParent.Clear();
        }


        internal virtual void OpenNamespace()
        {
            // Uses T's default comparer, so a T without a usable comparison makes Sort throw.
            ModelParent.Sort();
            OidGenerator = true;
        }

        internal void GetCommit()
        {
            if (!OidGenerator) OpenNamespace();
        }

        internal bool GetFileBytes(T Finders, ref int CustomerId)
        {
            if (!OidGenerator) OpenNamespace();
            // BinarySearch returns the bitwise complement of the insertion point when the item is
            // missing. For example, searching [2, 5, 9] for 6 gives ~2 = -3, which becomes 2.
            CustomerId = ModelParent.BinarySearch(0, ModelParent.Count, Finders, null);
            bool MinPartNo = (CustomerId >= 0);
            if (CustomerId < 0) CustomerId = ~CustomerId;
			return MinPartNo;
        }


        protected virtual T IgnoreRequest(T OutputCount, TDrawingGroupCache IsNumeric)
        {
            return (T)MvxReference.TryFindParent(OutputCount, IsNumeric);
        }

        internal virtual void IsInside(LayoutParser<T> IdCodeKey, TDrawingGroupCache HasChildren)
        {
            // Appending a list to itself would loop over a list while it grows, so sharing the
            // same list raises an internal error.
            if (IdCodeKey != null && IdCodeKey.ModelParent == this.ModelParent) WebApiConfig.BatchImpl(XlsErr.ErrInternal);

            if (IdCodeKey != null)
            {
                // Capacity is grown once up front, and each item is copied through IgnoreRequest
                // into the given context before it is added.
                this.ModelParent.Capacity += IdCodeKey.Following;
                OidGenerator = false;
                for (int i = 0; i < IdCodeKey.Following; i++)
                {
                    T ImageName = this.IgnoreRequest(IdCodeKey[i], HasChildren);
                    this.ModelParent.Add(ImageName);
                        this.ProcessQueue(ImageName, this.Following - 1);
                }
            }
        }

        internal virtual long FormatterType
        {
            get
            {
				// The sum is kept in an int and widened to long only on return; null slots are
				// skipped.
				int MinPartNo = 0;
                for (int i = this.Following - 1; i >= 0; i--)
                {
                    T WsuId = this.ModelParent[i];
                    if (WsuId != null)MinPartNo+= WsuId.WriteAsJson();
                }

				return MinPartNo;
            }
        }

        internal virtual long Workspaces
        {
            get
            {
				int MinPartNo = 0;
                for (int i = this.Following - 1; i >= 0; i--)
                {
                    T CreateIffTest = this.ModelParent[i];
                    if (CreateIffTest != null) MinPartNo += CreateIffTest.VisitUnary();
                }

				return MinPartNo;
            }
        }

        #region IXHiddenInterface Members
        public virtual void TestSkip(DailyCalendar AfterRequest, HttpHeader NIndexesWas, int AssignToken)
        {
            // The count is read once, at the start of the loop, and each non-null item writes
            // itself in list order.
            for (int i = ModelParent.Count, j = 0; j < i; j++)
            {
                T CellForDisplay = ModelParent[j];
                if (CellForDisplay != null) CellForDisplay.BuildAttribute(AfterRequest, NIndexesWas, AssignToken);
            }
        }

        public virtual void GetIncrement(LeafBArray AsInt64, int DirectionToken, BsonSerializer Member5)
        {
            for (int i = ModelParent.Count, j = 0; j < i; j++)
            {
                T CellForDisplay = ModelParent[j];
                if (CellForDisplay != null) CellForDisplay.GetNegotiator(AsInt64, DirectionToken, Member5);
            }
        }
        #endregion
    }
}
