/*
 * Dictionary from int to bool whose indexer reads a missing key as false instead of throwing.
 */
using System.Collections.Generic;

namespace FlexCel.Report
{
 internal class RecolorTool: Dictionary<int, bool>
{
	new public bool this[int IsMultiline]
	{
		get
		{
			bool el;
			if (!TryGetValue(IsMultiline, out el)) return false;
			return el;
		}
		set
		{
			base[IsMultiline] = value;
		}
	}
}
}
