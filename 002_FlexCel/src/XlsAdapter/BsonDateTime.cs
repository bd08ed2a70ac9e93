/*
 * Keeps an ordered list of CommandWrapper items and forwards each call to every non-null item, in
 * list order. ReadMethod copies the list into another container, cloning each item through its
 * TrueAndFalse method.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// K is the element type held inside each wrapper, and T is the wrapper type this container
	/// stores.
	/// </summary>
	internal class BsonDateTime<K, T>
		where K : FileFormat
		where T : CommandWrapper<K>
	{
        #region Variables
		/// <summary>
		/// Created in the constructor and never reassigned here, so it is never null.
		/// </summary>
		private List<T> IsAggregate;
		#endregion

		#region Public Methods
		/// <summary>
		/// Creates an empty container.
		/// </summary>
		internal BsonDateTime()
		{
			this.IsAggregate = new List<T>();
		}
		#endregion

        #region Internal Methods
		/// <summary>
		/// Returns the live list rather than a copy, so callers that add or remove items change
		/// this container.
		/// </summary>
		internal List<T> IsVerbatim
		{
			get {return this.IsAggregate;}
		}

        /// <summary>
        /// Skips null entries and calls GetWindowLong on the others; each wrapper then forwards the
        /// call to its own items.
        /// </summary>
        internal void GetForeground(TXlsCellRange InsertSQL, int SemicolonToken, int MessageCount, GacInterop CanvasSize)
        {
            for (int i = 0; i < IsVerbatim.Count; i++)
            {
                T obj = IsVerbatim[i];
                if (obj != null) obj.GetWindowLong(InsertSQL, SemicolonToken, MessageCount, CanvasSize);
            }
        }
		/// <summary>
		/// Works like GetForeground, but forwards to each item's EnsureValid.
		/// </summary>
		internal void TestAddGet(TXlsCellRange ILRanges, int Member3, int UrlPath, GacInterop ValuePlusOne)
		{
			for (int i = 0; i < IsVerbatim.Count; i++) 
			{
				T obj = IsVerbatim[i];
				if (obj != null) obj.EnsureValid(ILRanges, Member3, UrlPath, ValuePlusOne);
			}
		}
    
		/// <summary>
		/// Appends clones of every item to the target container without clearing it first. Null
		/// entries are copied as null.
		/// </summary>
		internal virtual void ReadMethod(BsonDateTime<K, T> SomeString, GacInterop TheItems)
		{
			for (int i = 0; i < IsAggregate.Count; i++)
			{
				// The clone is cast to T, so a TrueAndFalse override that returns a different
				// wrapper type throws InvalidCastException.
				SomeString.IsAggregate.Add(IsAggregate[i] == null ? default(T) : (T)IsAggregate[i].TrueAndFalse(TheItems));
			}
		}
    
		/// <summary>
		/// Skips null entries and forwards to each remaining item's ToSnapshot.
		/// </summary>
		internal void WriteGuidHeap(int MainToolBar, int County, CookieValue FieldHandle)
        {
            for (int i = 0; i < IsVerbatim.Count; i++)
            {
                T obj = IsVerbatim[i];
                if (obj != null) obj.ToSnapshot(MainToolBar, County, FieldHandle);
            }
        }
        #endregion
	} //BsonDateTime
}
