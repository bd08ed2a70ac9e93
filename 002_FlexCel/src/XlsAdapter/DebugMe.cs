/*
 * Keeps an ordered list of FilterResult items, each holding one string. CreateChange returns a
 * copy with a new FilterResult for every item.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of FilterResult items.
	/// </summary>
	internal class BsonElement
	{
		public int UseDBLocks
		{
			get
			{
				return items.Count;
			}
		}

		internal void ForUpdate(FilterResult item)
		{
			items.Add(item);
		}

		/// <summary>
		/// Items are cloned, so later additions to either list don't show in the other.
		/// </summary>
		internal BsonElement CreateChange()
		{
			BsonElement Result = new BsonElement();
			for (int i = 0; i < UseDBLocks; i++)
			{
				Result.ForUpdate(this[i].Clone());
			}
			return Result;
		}

		internal FilterResult this[int index]
		{
			get
			{
				return items[index];
			}
		}

		private readonly List<FilterResult> items = new List<FilterResult>();
	}

	/// <summary>
	/// An item holding a single string.
	/// </summary>
	internal class FilterResult
	{
		internal readonly string PathButton;

		public FilterResult(string aPathButton)
		{
			PathButton = aPathButton;
		}

		public FilterResult Clone()
		{
			return new FilterResult(PathButton);
		}
	}

}
