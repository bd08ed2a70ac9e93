namespace FlexCel.Core
{
	/// <summary>
	/// Fill and border of a wall or the floor of a 3D chart.
	/// </summary>
	public class ChartWallOptions
	{
		/// <summary>
		/// Creates the wall options.
		/// </summary>
		/// <param name="aFillOptions">Fill of the wall.</param>
		/// <param name="aLineOptions">Border of the wall.</param>
		public ChartWallOptions(ChartFillOptions aFillOptions, ChartLineOptions aLineOptions)
		{
			FillOptions = aFillOptions;
			LineOptions = aLineOptions;
		}

		/// <summary>
		/// Fill of the wall.
		/// </summary>
		public ChartFillOptions FillOptions { get; set; }

		/// <summary>
		/// Border of the wall.
		/// </summary>
		public ChartLineOptions LineOptions { get; set; }
	}
}
