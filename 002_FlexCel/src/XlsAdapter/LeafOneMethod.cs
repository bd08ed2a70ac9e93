using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This class is like a list, but the lists uses binary search to find items in the collection.
    /// The items must be comparable, so the class can compare between items.
    /// </summary>
    internal class LeafOneMethod<T> : _default where T : SqlColumn 
    {
        #region Variables
        protected bool PolyOuts;
        /// <summary>
        /// Starts true because an empty list is already sorted; StartDrag clears it after an append
        /// and OpenWriteAsync after a replace, so the next search sorts first.
        /// </summary>
        private readonly List<T> BlankBuffer;
        #endregion

        #region Constructors
        internal LeafOneMethod()
        {
            PolyOuts = true;
            BlankBuffer = new List<T>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        internal void StartDrag(T Notnull)
        {
            BlankBuffer.Add(Notnull);
            LogCustomEvent(Notnull, CounterHelp - 1);
            // An append may land out of order, so the list is marked unsorted and the next
            // PersistCommit or VisitTag re-sorts it.
            if (PolyOuts) PolyOuts = false;
        }

        /// <summary>
        /// Inserts the item in the list in the spot specified by the user.
        /// </summary>
        internal void GetBackground(int KnownKeys, T TcpPort)
        {
            // Inserting at a caller-chosen index leaves the sorted flag untouched, so the caller
            // must pick an index that keeps the order.
            BlankBuffer.Insert(KnownKeys, TcpPort);
            LogCustomEvent(TcpPort, KnownKeys);
        }
        
        /// <summary>
        /// Replaces the item at the given index.
        /// It is a straight replacement and items are not combined.
        /// </summary>
        protected void OpenWriteAsync(T WatermarkColor, int DefaultToken)
        {
            // Null slots are allowed, so the removal hook runs only when an item is actually being
            // replaced.
            if (BlankBuffer[DefaultToken] != null)
                TestSymbol(BlankBuffer[DefaultToken], DefaultToken);
            BlankBuffer[DefaultToken] = WatermarkColor;
            PolyOuts = false;
            if (WatermarkColor != null)
                LogCustomEvent(WatermarkColor, DefaultToken);
        }

        internal T this[int SymbolStream]
		{
			get{return BlankBuffer[SymbolStream];}
            set{ OpenWriteAsync(value, SymbolStream); }
		}


        /// <summary>
        /// Removes the item at the given index.
        /// </summary>
        internal virtual void RenderTile(int UncheckedToken)
        {
            // The hook runs before RemoveAt, so it still sees the item at its old index.
            TestSymbol(BlankBuffer[UncheckedToken], UncheckedToken);
            BlankBuffer.RemoveAt(UncheckedToken);
        }


        /// <summary>
        /// You can override this method to keep track of what the user is doing.
        /// This method is called each time an item is added or replaced.
        /// </summary>
        /// <param name="SomeBoolean">The new item, cannot be null.</param>
        /// <param name="DateTime2">New Index</param>
        internal virtual void LogCustomEvent(T SomeBoolean, int DateTime2)
        {
        }

        /// <summary>
        /// You can override this method to keep track of what the user is doing.
        /// This method is called each time an item is removed or replaced.
        /// </summary>
        /// <param name="ViewType">The item that was removed.</param>
        /// <param name="PendingRequest">Theindex of the removed item. At this point the item is not yet removed.</param>
        internal virtual void TestSymbol(T ViewType, int PendingRequest)
        {
        }

        #endregion
        #region Properties
        internal int CounterHelp
        {
            get{return BlankBuffer.Count;}
        }

        public virtual void PushMode()
        {
            // Walks backwards so the hook sees each item at its index while the list is still
            // whole.
            for (var j = CounterHelp - 1; j >= 0; j--)
                TestSymbol(BlankBuffer[j], j);
            BlankBuffer.Clear();
        }
        #endregion

        internal virtual void ReadBoolean()
        {
            // Uses the items' own default comparison; PolyOuts is set true again so later searches
            // skip the sort until something changes.
            BlankBuffer.Sort();
            PolyOuts = true;
        }

        internal void VisitTag()
        {
            if (!PolyOuts)
                ReadBoolean();
        }

        /// <summary>
        /// Do a binary search in the list.
        /// </summary>
        /// <param name="ModifierType">If the item is foundr, this is the item's index. Otherwise, this is the first item bigger than item, or the number of items
        /// if all items are smaller.</param>
        /// <returns>True if the item was found, false otherwise.</returns>
        internal bool PersistCommit(T IncludeDeleted, ref int ModifierType)
        {
            if (!PolyOuts)
                ReadBoolean();

            // A null comparer means the default comparer is used, so the order matches
            // ReadBoolean's sort.
            ModifierType = BlankBuffer.BinarySearch(0, BlankBuffer.Count, IncludeDeleted, null);

            var Found = ModifierType >= 0;
            // A negative result is the bitwise complement of the insertion point; for example -3
            // becomes 2, the first larger item.
            if (ModifierType < 0) ModifierType = ~ModifierType;

            return Found;
        }

        protected virtual T BuildFrom(T Exhaust, EmitContext BuiltinType)
        {
            return (T) SqlColumn.GetRawResponse(Exhaust, BuiltinType);
        }

        internal virtual void MakeTypedRef(LeafOneMethod<T> RouteName, EmitContext FilteredItems)
        {
            // Copying a list into itself is refused, because the loop would keep adding to the
            // list it reads.
            if (RouteName != null && RouteName.BlankBuffer == BlankBuffer)
                NancyViewData.TestFind(XlsErr.ErrInternal);

            if (RouteName != null)
            {
                // Capacity is raised once up front so the loop does not grow the buffer step by
                // step.
                BlankBuffer.Capacity += RouteName.CounterHelp;
                PolyOuts = false;
                for (int i = 0; i < RouteName.CounterHelp; i++)
                {
                    var SCond = BuildFrom(RouteName[i], FilteredItems);
                    BlankBuffer.Add(SCond);
                    // The index passed is the new position in this list.
                    LogCustomEvent(SCond, CounterHelp - 1);
                }
            }
        }

        internal virtual long AnyChar
        {
            get
            {
                // Result is an int, so the sum can overflow before being widened to long.
                var Result = 0;
                for (var j = CounterHelp - 1; j >= 0; j--)
                {
                    var D = BlankBuffer[j];
                    if (D != null) Result += D.EntireBuffer();
                }
                return Result;
            }
        }

        internal virtual long ScopeCompleted
        {
            get
            {
                var Result = 0;
                for (var j = CounterHelp - 1; j >= 0; j--)
                {
                    var D = BlankBuffer[j];
                    if (D != null) Result += D.BoolBasic();
                }
                return Result;
            }
        }

        public virtual void FallbackInvoke(EmptyList MasterColumn, CV_special DirectionToken, int LabelToken)
        {
            int Count = BlankBuffer.Count;
            for (var i = 0; i < Count; i++)
            {
                var D = BlankBuffer[i];

                if (D != null)
                    D.NoEvents2(MasterColumn, DirectionToken, LabelToken);
            }
        }

        public virtual void WrapMessage(PopType ImplicitAuth, int TenantName, UsageVector StringProperty)
        {
            int Count = BlankBuffer.Count;
            for (var i = 0; i < Count; i++)
            {
                var D = BlankBuffer[i];

                if (D != null)
                    D.NameToCode(ImplicitAuth, TenantName, StringProperty);
            }
        }

    }
}
