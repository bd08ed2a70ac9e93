namespace FlexCel.Pdf
{
	/// <summary>
	/// How the PDF viewer lays out the pages when it opens the file (the /PageLayout of the file).
	/// </summary>
	public enum TPageLayoutDisplay
	{
		/// <summary>The layout that the viewer has.</summary>
		None,

		/// <summary>One page at a time.</summary>
		SinglePage,

		/// <summary>The pages in one column.</summary>
		OneColumnContinuous,

		/// <summary>The pages in two columns, odd pages at the left.</summary>
		TwoColumnContinuousLeft,

		/// <summary>The pages in two columns, odd pages at the right.</summary>
		TwoColumnContinuousRight,

		/// <summary>Two pages at a time, odd pages at the left.</summary>
		TwoPageLeft,

		/// <summary>Two pages at a time, odd pages at the right.</summary>
		TwoPageRight
	}
}
