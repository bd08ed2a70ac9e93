/*
 * Dictionary of strings, case-sensitive or not as chosen, whose indexer returns null for a missing
 * key instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	class OPWrapper2 : Dictionary<string, string>
	{
		internal OPWrapper2(bool IgnoreCase)
			: base(IgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
		{

		}
		internal new string this[string Key]
		{
			get
			{
				string Value;
				return TryGetValue(Key, out Value) ? Value : null;
			}
			set
			{
				base[Key] = value;
			}
		}
	}
}
