/*
 * Case-insensitive map from names to ExtraMetaData. Enumerating it yields only the keys, and
 * adding a key again replaces its value.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class MvxTraceTrace:IEnumerable<string>
	{
		Dictionary<string, ExtraMetaData> Items;

		internal MvxTraceTrace()
		{
			Items = new Dictionary<string, ExtraMetaData>(StringComparer.OrdinalIgnoreCase);
		}

		internal void StringLength()
		{
			Items.Clear();
		}

		internal void TrimStart(string key, ExtraMetaData value)
		{
			// Uses indexer assignment, so a repeated key overwrites the old value instead of
			// throwing.
			Items[key] = value;
		}

		/// <summary>
		/// Returns the value stored for a key, or null if there is none.
		/// </summary>
		internal ExtraMetaData this[string key]
		{
			get
			{
				// A missing key gives null instead of an exception, so callers cannot tell a
				// stored null from an absent key.
				ExtraMetaData value = null;
				if (Items.TryGetValue(key, out value))
				{
					return value;
				}

				return null;
			}
		}

		internal int OnceProp
		{
			get
			{ 
				return Items.Count;
			}
		}
		#region IEnumerable<string> Members

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return Items.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Items.Keys.GetEnumerator();
		}

		#endregion
	}
}
