namespace FlexCel.Core
{
	/// <summary>
	/// Other options of a series. They are the flags of the series format record of the file.
	/// </summary>
	public class ChartSeriesMiscOptions
	{
		/// <summary>
		/// Creates the options.
		/// </summary>
		/// <param name="aSmoothedLines">If true, the lines are smoothed.</param>
		/// <param name="aBubbles3D">If true, bubbles are drawn in 3D.</param>
		/// <param name="aHasShadow">If true, the series has a shadow.</param>
		public ChartSeriesMiscOptions(bool aSmoothedLines, bool aBubbles3D, bool aHasShadow)
		{
			SmoothedLines = aSmoothedLines;
			Bubbles3D = aBubbles3D;
			HasShadow = aHasShadow;
		}

		/// <summary>
		/// If true, the lines are smoothed.
		/// </summary>
		public bool SmoothedLines { get; set; }

		/// <summary>
		/// If true, bubbles are drawn in 3D.
		/// </summary>
		public bool Bubbles3D { get; set; }

		/// <summary>
		/// If true, the series has a shadow.
		/// </summary>
		public bool HasShadow { get; set; }
	}
}
