namespace FlexCel.Core
{
	/// <summary>
	/// A pair of axes of a chart: the primary (index 0) or the secondary (index 1) ones.
	/// </summary>
	public class TChartAxis
	{
		/// <summary>
		/// Creates the pair of axes.
		/// </summary>
		/// <param name="aIndex">0 for the primary axes, 1 for the secondary.</param>
		/// <param name="aCategoryAxis">The horizontal axis (a value axis in scatter charts).</param>
		/// <param name="aValueAxis">The vertical axis.</param>
		public TChartAxis(int aIndex, TBaseAxis aCategoryAxis, TBaseAxis aValueAxis)
		{
			Index = aIndex;
			CategoryAxis = aCategoryAxis;
			ValueAxis = aValueAxis;
		}

		/// <summary>0 for the primary axes, 1 for the secondary.</summary>
		public int Index { get; set; }

		/// <summary>The horizontal axis (a value axis in scatter charts).</summary>
		public TBaseAxis CategoryAxis { get; set; }

		/// <summary>The vertical axis.</summary>
		public TBaseAxis ValueAxis { get; set; }
	}
}
