/*
 * Keeps a list of T items and calls two virtual hooks: TestReplace when an item is placed at an
 * index, and CtorTypes when an item leaves its slot. Directories records whether the list is known
 * to be sorted. The constructor and RebuildBundles set it, and appends, indexer writes and
 * TryGetProvider clear it. ChainResolver and AddAssemblies sort on demand before the list is
 * searched. The class also totals two per-item sizes and forwards two serialization calls to each
 * non-null item in list order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
    internal class InputKind<T> : SelectionLayer where T : BsonTimestamp
    {
        #region Variables
        /// <summary>
        /// True while HtmlMeta is known to be in sorted order; when it is false, ChainResolver and
        /// AddAssemblies call RebuildBundles before relying on order.
        /// </summary>
        protected bool Directories;
        List<T> HtmlMeta;

        #endregion

		#region New
		internal InputKind()
		{

			this.Directories = true;
            this.HtmlMeta = new List<T>();
		}

        /// <summary>
        /// Appends at the end, so after Add the new item's index is ViewportWidth - 1. An append
        /// may break sort order, so the flag is cleared.
        /// </summary>
        internal void GetGcStats(T MessageLength)
        {
            this.HtmlMeta.Add(MessageLength);
            this.TestReplace(MessageLength, ViewportWidth - 1);
            if (Directories) Directories = false;
        }

        /// <summary>
        /// Items after RequestedScope shift up by one, but TestReplace is called only for the
        /// inserted item.
        /// </summary>
        internal void ShouldBeEmpty(int RequestedScope, T Boolean2)
        {
            this.HtmlMeta.Insert(RequestedScope, Boolean2);
            this.TestReplace(Boolean2, RequestedScope);
        }

        /// <summary>
        /// The old item, if any, gets CtorTypes before it is overwritten. A null value may be
        /// stored, and then TestReplace is not called.
        /// </summary>
        protected void ReadOverrides(T Unlucky, int ColumnTemplate)
        {
            if (HtmlMeta[ColumnTemplate] != null) this.CtorTypes(HtmlMeta[ColumnTemplate], ColumnTemplate);

            HtmlMeta[ColumnTemplate] = Unlucky;
            Directories = false;
            if (Unlucky != null) this.TestReplace(Unlucky, ColumnTemplate);
        }

        internal T this[int RequestCountry]
        {
            get
            {
                return this.HtmlMeta[RequestCountry];
            }
            set
            {
                this.ReadOverrides(value, RequestCountry);
            }
        }

        /// <summary>
        /// CtorTypes runs before RemoveAt so the hook still sees the item at its index.
        /// </summary>
        internal virtual void CanBeReference(int AsBsonNull)
        {
            this.CtorTypes(HtmlMeta[AsBsonNull], AsBsonNull);
            this.HtmlMeta.RemoveAt(AsBsonNull);
        }


        internal virtual void TestReplace(T OnDeserialized, int MoreBlarg)
        {
        }

        internal virtual void CtorTypes(T PrivateGetter, int DoubleProperty)
        {
        }

        internal int ViewportWidth
        {
            get { return this.HtmlMeta.Count; }
        }

        /// <summary>
        /// Calls CtorTypes for each slot from last to first, including null slots, and then empties
        /// the list.
        /// </summary>
        public virtual void PathForView()
        {
            for (int i = this.ViewportWidth - 1; i >= 0; i--)
            {
                this.CtorTypes(this.HtmlMeta[i], i);
            }
            this.HtmlMeta.Clear();
        }
        #endregion

        internal virtual void RebuildBundles()
        {
            // Sorts with the default comparer for T, so T must be comparable. A sorted list is
            // required by the BinarySearch in AddAssemblies.
            HtmlMeta.Sort();
            Directories = true;
        }

        internal void ChainResolver()
        {
            if (!Directories)
            {
                RebuildBundles();
            }
        }

        /// <summary>
        /// Returns true when IsAutoClass is found, with AstNodes set to its index. When it is
        /// missing, AstNodes becomes the insertion point: with 3 items and a key above all of them,
        /// BinarySearch returns -4 and ~(-4) is 3.
        /// </summary>
        internal bool AddAssemblies(T IsAutoClass, ref int AstNodes)
        {
            if (!Directories) this.RebuildBundles();

            AstNodes = HtmlMeta.BinarySearch(0, HtmlMeta.Count, IsAutoClass, null);
            bool Result = AstNodes >= 0;

            if (AstNodes < 0) AstNodes = ~AstNodes;
            return Result;
        }

        /// <summary>
        /// Copy hook that TryGetProvider applies to each source item before appending it.
        /// </summary>
        protected virtual T VisitElementAt(T TypeAttr, Murmur2Unsafe Issued)
        {
            return (T)BsonTimestamp.SerializeInto(TypeAttr, Issued);
        }

		/// <summary>
		/// Appends a converted copy of every item of Levels and calls TestReplace for each. A null
		/// Levels adds nothing.
		/// </summary>
		internal virtual void TryGetProvider(InputKind<T> Levels, Murmur2Unsafe CalendarBase)
        {
            // Levels must not share this list, because each Add would raise Levels.ViewportWidth
            // and the loop bound would never be reached.
            if (Levels != null && Levels.HtmlMeta == this.HtmlMeta)
                PersonElement.SetWindowPos(XlsErr.ErrInternal);

            if (Levels != null)
            {
                // Reserves room for all incoming items before the loop adds them.
                this.HtmlMeta.Capacity += Levels.ViewportWidth;
                Directories = false;

                for (int i = 0; i < Levels.ViewportWidth; i++)
                {
                    T MetaItem = VisitElementAt(Levels[i], CalendarBase);
                    this.HtmlMeta.Add(MetaItem);
                    // The index passed is the item's position here.
                    this.TestReplace(MetaItem, ViewportWidth - 1);
                }
            }
        }

        /// <summary>
        /// Sums SmartBind over the non-null items in an int, then returns it widened to long.
        /// </summary>
        internal virtual long OmitRootObject
        {
            get
            {
                int TotalBytes = 0;
                for (int i = this.ViewportWidth - 1; i >= 0; i--)
                {
                    BsonTimestamp MetaItem = this.HtmlMeta[i];
                    if (MetaItem != null) TotalBytes += MetaItem.SmartBind();
                }
                return TotalBytes;
            }
        }

        /// <summary>
        /// Sums CreateModel over the non-null items in the same way as OmitRootObject.
        /// </summary>
        internal virtual long XrdsUrl
        {
            get
            {
                int ValidationCost = 0;
                for (int i = this.ViewportWidth - 1; i >= 0; i--)
                {
                    BsonTimestamp MetaItem = this.HtmlMeta[i];
                    if (MetaItem != null) ValidationCost += MetaItem.CreateModel();
                }
                return ValidationCost;
            }
        }

		#region Public Serialization Methods
        /// <summary>
        /// The count is read once into i before the loop, then GetChunk is called on each non-null
        /// item from first to last.
        /// </summary>
        public virtual void CancelAll(NetworkUser CompileUnits, ResourceServer BreakBefore, int RememberMeText)
        {
			for(int i = this.HtmlMeta.Count, j = 0; j < i; j++)
            {
                BsonTimestamp MetaItem = this.HtmlMeta[j];
                if (MetaItem != null) MetaItem.GetChunk(CompileUnits, BreakBefore, RememberMeText);
            }
        }

		/// <summary>
		/// Uses the same count-once, first-to-last walk as CancelAll, but calls AssignRenderer.
		/// </summary>
		public virtual void AddArguments(VisualLineText MapFunction, int HasArglist, ArrayAccess Detector)
        {
			for(int i = this.HtmlMeta.Count, j = 0; j < i; j++)
			{
				BsonTimestamp MetaItem = this.HtmlMeta[j];
                if (MetaItem != null) MetaItem.AssignRenderer(MapFunction, HasArglist, Detector);
			}
        }
		#endregion

    }
}
