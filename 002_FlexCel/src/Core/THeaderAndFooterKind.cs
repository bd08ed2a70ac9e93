using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Which pages a header or footer is for.
	/// </summary>
	public enum THeaderAndFooterKind
	{
		/// <summary>
		/// All pages, or the odd pages when even pages differ.
		/// </summary>
		Default = 0,

		/// <summary>
		/// The first page.
		/// </summary>
		FirstPage = 1,

		/// <summary>
		/// The even pages.
		/// </summary>
		EvenPages = 2
	}
}
