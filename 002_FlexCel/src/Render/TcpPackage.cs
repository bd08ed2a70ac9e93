namespace FlexCel.Render
{
	/// <summary>
	/// What the category lines of an axis draw on a chart: ticks, radar spokes or gridlines.
	/// </summary>
	internal enum TcpPackage
	{
		/// <summary>Tick marks across the axis.</summary>
		Unmatched_Received,
		/// <summary>Spokes of a radar chart, one per category.</summary>
		Separators,
		/// <summary>Gridlines over the plot area.</summary>
		FIsParam,
		/// <summary>Tick marks: the name the tick passes use for <see cref="Unmatched_Received"/>.</summary>
		Toplevel = Unmatched_Received,
	}
}
