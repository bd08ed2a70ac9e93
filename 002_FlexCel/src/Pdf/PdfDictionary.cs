/*
 * Two string-to-string dictionaries. ObjectUtils chooses ordinal matching, with or without case,
 * and its indexer returns null for a missing key instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{

    internal class StreamMetadata : Dictionary<string, string>
	{
	}

	internal class ObjectUtils : Dictionary<string, string>
	{
		internal ObjectUtils(bool caseInsensitive):base(caseInsensitive? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
		{
		}
        /// <summary>
        /// Hides the base indexer, so the null-on-missing read only applies through an ObjectUtils
        /// reference. The setter adds a new key or overwrites an existing one.
        /// </summary>
        internal new string this[string id]
        {
            get
            {
                string val = null;
                if (TryGetValue(id, out val))
                    return val;
                return null;
            }
            set
            {
                base[id] = value;
            }
        }
	}
}
