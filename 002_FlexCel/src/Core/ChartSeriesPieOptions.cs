namespace FlexCel.Core
{
	/// <summary>
	/// Options of a slice of a pie chart.
	/// </summary>
	public class ChartSeriesPieOptions
	{
		/// <summary>
		/// Creates the pie options.
		/// </summary>
		/// <param name="aSliceDistance">Distance of the slice to the center, in percent of the radius.</param>
		public ChartSeriesPieOptions(int aSliceDistance)
		{
			SliceDistance = aSliceDistance;
		}

		/// <summary>
		/// Distance of the slice to the center, in percent of the radius.
		/// </summary>
		public int SliceDistance { get; set; }
	}
}
