namespace FlexCel.Report
{
	/// <summary>
	/// Something placed at a cell of the template (a band, or a tag that acts on a range), so that the report can
	/// walk bands and tags together from top to bottom and left to right.
	/// </summary>
	internal interface ITemplateItem
	{
		/// <summary>
		/// First row (1-based).
		/// </summary>
		int Y1 { get; }

		/// <summary>
		/// First column (1-based).
		/// </summary>
		int X1 { get; }
	}
}
