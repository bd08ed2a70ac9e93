/*
 * A string-to-string dictionary that compares keys ordinally, optionally ignoring case, and whose
 * indexer returns null for a missing key instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class CompileContext: Dictionary<string, string>
	{
		internal CompileContext(bool ignoreCase)
            : base(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
		{
		}

		#region Properties
		internal new string this[string key]
		{
			get
			{
				string ret = null;
				if (TryGetValue(key, out ret))
				    return ret;
				return null;
			}
			set
			{
				base[key] = value;
			}
		}

		#endregion
	}
}
