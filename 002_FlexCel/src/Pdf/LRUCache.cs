/*
 * Ordinal or ignore-case string dictionary whose indexer yields null for a missing key instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf;

	internal class LRUCache : Dictionary<string, string> 
	{
		internal LRUCache(bool ignoreCase): base(ignoreCase? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal) {}

		/// <summary>
		/// Hides the base indexer, so through a Dictionary reference a missing key still throws.
		/// </summary>
		internal new string this[string key]
		{
			get
			{
				string ret;
				if (TryGetValue(key, out ret))
					return ret;
				else
					return null;
			}
			set
			{
				base[key] = value;
			}
		}
	}
