namespace FlexCel.Core
{
	/// <summary>
	/// Lines of a chart axis: the axis itself and its gridlines.
	/// </summary>
	public class TAxisLineOptions
	{
		/// <summary>Line of the axis. Null for no line.</summary>
		public ChartLineOptions MainAxis { get; set; }

		/// <summary>Major gridlines. Null for none.</summary>
		public ChartLineOptions MajorGridLines { get; set; }

		/// <summary>Minor gridlines. Null for none.</summary>
		public ChartLineOptions MinorGridLines { get; set; }

		/// <summary>If true, the labels are not drawn when the axis itself is not drawn.</summary>
		public bool DoNotDrawLabelsIfNotDrawingAxis { get; set; }

		/// <summary>True if these options were calculated from the file instead of set by the user.</summary>
		public bool IsCalculated { get; set; }
	}
}
