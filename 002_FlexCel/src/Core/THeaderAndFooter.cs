namespace FlexCel.Core
{
	/// <summary>
	/// Headers and footers of a sheet, with the codes Excel uses (&amp;L, &amp;C, &amp;R, &amp;P...).
	/// </summary>
	public class THeaderAndFooter
	{
		/// <summary>
		/// Creates empty headers and footers that scale with the document and align with its margins.
		/// </summary>
		public THeaderAndFooter()
		{
			AlignMargins = true;
			ScaleWithDoc = true;
			DefaultHeader = string.Empty;
			DefaultFooter = string.Empty;
			FirstHeader = string.Empty;
			FirstFooter = string.Empty;
			EvenHeader = string.Empty;
			EvenFooter = string.Empty;
		}

		/// <summary>Header and footer align with the page margins.</summary>
		public bool AlignMargins { get; set; }

		/// <summary>Header and footer scale with the print zoom.</summary>
		public bool ScaleWithDoc { get; set; }

		/// <summary>The first page has its own header and footer.</summary>
		public bool DiffFirstPage { get; set; }

		/// <summary>Even pages have their own header and footer.</summary>
		public bool DiffEvenPages { get; set; }

		/// <summary>Header of all pages (of odd pages when <see cref="DiffEvenPages"/>).</summary>
		public string DefaultHeader { get; set; }

		/// <summary>Footer of all pages (of odd pages when <see cref="DiffEvenPages"/>).</summary>
		public string DefaultFooter { get; set; }

		/// <summary>Header of the first page.</summary>
		public string FirstHeader { get; set; }

		/// <summary>Footer of the first page.</summary>
		public string FirstFooter { get; set; }

		/// <summary>Header of the even pages.</summary>
		public string EvenHeader { get; set; }

		/// <summary>Footer of the even pages.</summary>
		public string EvenFooter { get; set; }

		/// <summary>
		/// Which header and footer a page (1-based) uses.
		/// </summary>
		public THeaderAndFooterKind GetHeaderAndFooterKind(int pageNumber)
		{
			if (DiffFirstPage && pageNumber == 1) return THeaderAndFooterKind.FirstPage;
			if (DiffEvenPages && pageNumber % 2 == 0) return THeaderAndFooterKind.EvenPages;
			return THeaderAndFooterKind.Default;
		}

		/// <summary>
		/// Header of a page (1-based).
		/// </summary>
		public string GetHeader(int pageNumber)
		{
			switch (GetHeaderAndFooterKind(pageNumber))
			{
				case THeaderAndFooterKind.FirstPage: return FirstHeader;
				case THeaderAndFooterKind.EvenPages: return EvenHeader;
				default: return DefaultHeader;
			}
		}

		/// <summary>
		/// Footer of a page (1-based).
		/// </summary>
		public string GetFooter(int pageNumber)
		{
			switch (GetHeaderAndFooterKind(pageNumber))
			{
				case THeaderAndFooterKind.FirstPage: return FirstFooter;
				case THeaderAndFooterKind.EvenPages: return EvenFooter;
				default: return DefaultFooter;
			}
		}

		/// <summary>
		/// Sets the same header on every page.
		/// </summary>
		public void SetAllHeaders(string header)
		{
			DefaultHeader = header;
			FirstHeader = header;
			EvenHeader = header;
		}

		/// <summary>
		/// Sets the same footer on every page.
		/// </summary>
		public void SetAllFooters(string footer)
		{
			DefaultFooter = footer;
			FirstFooter = footer;
			EvenFooter = footer;
		}
	}
}
