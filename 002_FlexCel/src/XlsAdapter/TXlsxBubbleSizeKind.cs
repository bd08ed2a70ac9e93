namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What the size of a bubble in an xlsx bubble chart stands for (the sizeRepresents element). Empty means the file
	/// doesn't say, and nothing is written.
	/// </summary>
	internal enum TXlsxBubbleSizeKind
	{
		/// <summary>Not set.</summary>
		Empty = 0,

		/// <summary>The area of the bubble is proportional to the value ("area").</summary>
		Area = 1,

		/// <summary>The width of the bubble is proportional to the value ("w").</summary>
		Width = 2
	}
}
