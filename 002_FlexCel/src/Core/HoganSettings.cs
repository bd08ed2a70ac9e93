namespace FlexCel.Core
{
	/// <summary>
	/// The comparison that a criteria text asks for by its prefix: "=" or none, "&lt;&gt;", "&lt;", "&lt;=", "&gt;" and "&gt;=".
	/// </summary>
	internal enum HoganSettings
	{
		/// <summary>Equal ("=" or no prefix).</summary>
		FirstChild,
		/// <summary>Not equal ("&lt;&gt;").</summary>
		FInlSpec,
		/// <summary>Less than ("&lt;").</summary>
		ItemProperty,
		/// <summary>Less than or equal ("&lt;=").</summary>
		CodeRVA,
		/// <summary>Greater than ("&gt;").</summary>
		UncheckedState,
		/// <summary>Greater than or equal ("&gt;=").</summary>
		Committed1,
	}
}
