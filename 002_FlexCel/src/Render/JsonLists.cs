namespace FlexCel.Render
{
	/// <summary>
	/// The area that the labels of a chart axis cover, grown one label at a time; a side stays null until
	/// the first label is recorded.
	/// </summary>
	internal struct JsonLists
	{
		/// <summary>Left side.</summary>
		internal double? SequentialScan;

		/// <summary>Top side.</summary>
		internal double? DayMap;

		/// <summary>Right side.</summary>
		internal double? Project;

		/// <summary>Bottom side.</summary>
		internal double? IpEndPoint;
	}
}
