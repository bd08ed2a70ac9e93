namespace FlexCel.Core
{
	/// <summary>
	/// Fill of a series or point in a chart.
	/// </summary>
	public class ChartSeriesFillOptions
	{
		/// <summary>
		/// Creates the fill options.
		/// </summary>
		/// <param name="aFill">Fill used for the series.</param>
		/// <param name="aInvertedFill">Fill used for negative values when <paramref name="aInvertNegativeValues"/> is true. Null for the default.</param>
		/// <param name="aAutomaticColors">If true, the colors are chosen automatically.</param>
		/// <param name="aInvertNegativeValues">If true, negative values use the inverted fill.</param>
		public ChartSeriesFillOptions(TShapeFill aFill, TShapeFill aInvertedFill, bool aAutomaticColors, bool aInvertNegativeValues)
		{
			Fill = aFill;
			InvertedFill = aInvertedFill;
			AutomaticColors = aAutomaticColors;
			InvertNegativeValues = aInvertNegativeValues;
		}

		/// <summary>
		/// Fill used for the series.
		/// </summary>
		public TShapeFill Fill { get; set; }

		/// <summary>
		/// Fill used for negative values when <see cref="InvertNegativeValues"/> is true.
		/// </summary>
		public TShapeFill InvertedFill { get; set; }

		/// <summary>
		/// If true, the colors are chosen automatically.
		/// </summary>
		public bool AutomaticColors { get; set; }

		/// <summary>
		/// If true, negative values use the inverted fill.
		/// </summary>
		public bool InvertNegativeValues { get; set; }
	}
}
