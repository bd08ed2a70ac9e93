namespace FlexCel.Core
{
	/// <summary>
	/// How a lookup (MATCH, VLOOKUP, XLOOKUP, XMATCH, ...) matches the value it searches for; the values are
	/// those of the match mode argument of XLOOKUP and XMATCH, which the functions cast to this type.
	/// </summary>
	internal enum TLookupMatchMode
	{
		/// <summary>The exact value or else the next smaller one.</summary>
		ExactOrSmaller = -1,
		/// <summary>The exact value only, with no wildcards.</summary>
		Exact = 0,
		/// <summary>The exact value or else the next larger one.</summary>
		ExactOrLarger = 1,
		/// <summary>The exact value, where * ? and ~ in the text searched for act as wildcards.</summary>
		Wildcard = 2,
	}
}
