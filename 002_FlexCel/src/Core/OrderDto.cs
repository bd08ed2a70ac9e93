using System;

namespace FlexCel.Core
{
    /// <summary>
    /// This Dto is not thread safe, and not assertive. It was made as a not thread safe
    /// replacement for OrderDto<T>
    /// </summary>
    /// <remarks>
    /// This list is Sorted by default.
    /// </remarks>
    internal class OrderDto<T> : UnquoteReader where T : AssociationRow
    {
        #region Variables
        /// <summary>
        /// Indicates if we should check order when adding or assigning an element.
        /// </summary>
        protected bool VarianceRole;

        /// <summary>
        /// Here we save the actual sorted list.
        /// </summary>
        protected System.Collections.Generic.List<T> LocalEnvVar;

        #endregion

        ///<summary>
        /// Creates a new Sorted List.
        /// </summary> 
        internal OrderDto()
        {
            // VarianceRole true means the list is known to be sorted. Lookups sort first when it
            // is false.
            VarianceRole = true;
            LocalEnvVar = new System.Collections.Generic.List<T>();
        }

        #region List Actions

        #region Setting values
        /// <summary>
        /// Adds a value at the end of the sorted list.
        /// </summary>
        /// <param name="MainRuleSet">Value to add.</param>
        internal void GetHomeFolder(T MainRuleSet)
        {
            LocalEnvVar.Add(MainRuleSet);
            // SetEndpoint receives the new item's index, which is Count - 1 after the add.
            SetEndpoint(MainRuleSet, CommitId - 1);
            // Appending may break order, so sorting waits until the next lookup or AddEntryMethod.
            if (VarianceRole) VarianceRole = false;
        }

        /// <summary>
        /// Inserts a new element in the list. 
        /// </summary>
        /// <param name="Calendarname">Position where the item must be inserted.</param>
        /// <param name="OptionalInput">The item to insert.</param>
        internal void GetOperator(int Calendarname, T OptionalInput)
        {
            // The order flag is not touched, so Calendarname must keep the list sorted, for
            // example an index returned by CreateTextNode.
            LocalEnvVar.Insert(Calendarname, OptionalInput);
            SetEndpoint(OptionalInput, Calendarname);
        }

        protected void IsEqual(T Int32N, int PropertyFunc)
        {
            // The old item gets IndexerOnly before it is replaced. A null old or new item gets no
            // call.
            if (LocalEnvVar[PropertyFunc] != null) IndexerOnly(LocalEnvVar[PropertyFunc], PropertyFunc);
            LocalEnvVar[PropertyFunc] = Int32N;
            // Any assignment may break order.
            VarianceRole = false;

            if (Int32N != null) SetEndpoint(Int32N, PropertyFunc);
        }

        /// <summary>
        /// Returns or sets the value of a value to the list.
        /// </summary>
        /// <param name="EpochId">Position to access.</param>
        /// <returns>Value at the respective position.</returns>
        internal T this[int EpochId]
        {
            get { return LocalEnvVar[EpochId]; }
            set { IsEqual(value, EpochId); }
        }

        /// <summary>
        /// Removes a value from the sorted list.
        /// </summary>
        /// <param name="ExamplePrefix">Position to remove.</param>
        internal virtual void TestDate(int ExamplePrefix)
        {
            // IndexerOnly runs while the item is still at its index.
            IndexerOnly(LocalEnvVar[ExamplePrefix], ExamplePrefix); //this could be overriden and be used on the callers.
            LocalEnvVar.RemoveAt(ExamplePrefix);
        }

        #endregion

        internal virtual void SetEndpoint(T Fulltrack, int AsBsonNull) { }
        internal virtual void IndexerOnly(T UpVotes, int HasVariables) { }

        #region Access Methods
        /// <summary>
        /// Returns the number of values in the sorted list.
        /// </summary>
        internal int CommitId
        {
            get { return LocalEnvVar.Count; }
        }

        /// <summary>
        /// Clears the list from all its elements.
        /// </summary>
        public virtual void EnsureIndex()
        {
            // Each item gets IndexerOnly, last first, before the list is emptied.
            for (int i = CommitId - 1; i >= 0; i--)
            {
                IndexerOnly(LocalEnvVar[i], i);
            }
            LocalEnvVar.Clear();
        }
        #endregion


        /// <summary>
        /// This method is usefull in case you have turned off the check for order
        /// when adding and want to improve performance.
        /// <para>
        /// For example, you want to add a lot of values to the list, without
        /// having to worry about order for each addition,
        /// and at the end call ConvertIntoList.</para>
        /// </summary>
        internal virtual void ConvertToList()
        {
            // Sort and the BinarySearch below both use T's default comparer, so they agree on
            // order.
            LocalEnvVar.Sort();
            VarianceRole = true;
        }

        internal void AddEntryMethod()
        {
            if (!VarianceRole) ConvertToList();
        }

        /// <summary>
        /// Returns if a key is on the tree.
        /// </summary>
        /// <param name="Access">Key to find.</param>
        internal bool CreateTextNode(T Access, ref int VirtualPaths)
        {
            if (!VarianceRole) ConvertToList();
            // An absent key comes back as the complement of its insertion index, which is turned
            // into a plain index below. Searching 6 in 2, 5, 9 gives 2, ready for GetOperator.
            VirtualPaths = LocalEnvVar.BinarySearch(0, LocalEnvVar.Count, Access, null);

            bool Found = VirtualPaths >= 0;
            if (VirtualPaths < 0) VirtualPaths = ~VirtualPaths;
            return Found;
        }

        protected virtual T TrimFragment(T DomainWildcard, UnfocusEffect SlidingTimeout)
        {
            return (T)AssociationRow.StringTest(DomainWildcard, SlidingTimeout);
        }

        internal virtual void TestTwoMaxKeys(OrderDto<T> AppGuid, UnfocusEffect UsingScope)
        {
            // Copying from a list that shares this storage would grow it while reading, so that
            // case is reported as ErrInternal.
            if (AppGuid != null && AppGuid.LocalEnvVar == this.LocalEnvVar) TypeDefProps.ResetEnum(XlsErr.ErrInternal);
            if (AppGuid != null)
            {
                // Capacity grows once for all the copies.
                this.LocalEnvVar.Capacity += AppGuid.CommitId;
                VarianceRole = false;
                for (int i = 0; i < AppGuid.CommitId; i++)
                {
                    // Each item goes through TrimFragment, which subclasses can override.
                    T Tuple = TrimFragment(AppGuid[i], UsingScope);
                    this.LocalEnvVar.Add(Tuple);
                    SetEndpoint(Tuple, CommitId - 1);

                }
            }
        }

        internal virtual long ShowMinButton
        {
            get
            {
                int Len = 0;
                for (int i = this.CommitId - 1; i >= 0; i--)
                {
                    T item = LocalEnvVar[i];
                    if (item != null) Len += item.BreakLeaseImpl();
                }
                return Len;
            }
        }

        internal virtual long NSDiag
        {
            get
            {
                int Len = 0;
                for (int i = this.CommitId - 1; i >= 0; i--)
                {
                    T item = LocalEnvVar[i];
                    if (item != null) Len += item.Test3655Case3();
                }
                return Len;
            }
        }

        public virtual void BuildRegex(BsonObjectId Producers, BsonBinaryType AdapterType, int ReplaceBanner)
        {
            // The count is read once, and null slots are skipped.
            for (int i = LocalEnvVar.Count, Len = 0; Len < i; Len++)
            {
                T item = LocalEnvVar[Len];
                if (item != null) item.ApplyChanges(Producers, AdapterType, ReplaceBanner);
            }
        }

        public virtual void IsUnsigned(ScriptPack CompileUnits, int PrimaryKey, UInt64Enum SourceTypes)
        {
            for (int i = LocalEnvVar.Count, Len = 0; Len < i; Len++)
            {
                T item = LocalEnvVar[Len];
                if (item != null) item.TestFinalize(CompileUnits, PrimaryKey, SourceTypes);
            }
        }
        #endregion
    }
}
