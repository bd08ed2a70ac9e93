/*
 * A string dictionary, optionally case-insensitive, whose indexer returns null for a missing key
 * instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class DocFileBuilder: Dictionary<string, string>
	{
		internal DocFileBuilder(bool IgnoreCase): base(IgnoreCase? StringComparer.OrdinalIgnoreCase: StringComparer.Ordinal){}

		internal new string this[string Code]
		{
			get
			{
				string s;
				if (TryGetValue(Code, out s)) return s;
				return null;
			}
			set
			{
				base[Code] = value;
			}
		}
	}
}
