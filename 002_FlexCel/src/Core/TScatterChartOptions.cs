namespace FlexCel.Core
{
	/// <summary>
	/// Represents all the options that define how a scatter or bubble chart should look.
	/// </summary>
	public class TScatterChartOptions: TChartOptions
	{
		/// <summary>
		/// Creates a new TScatterChartOptions with the specified parameters.
		/// </summary>
		/// <param name="aAxisNumber">The number of axis to use, or -1 for the default.</param>
		/// <param name="aChangeColorsOnEachSeries">If true, each series has a different color.</param>
		/// <param name="aZOrder">The z-order for this group, or -1 to create its own group.</param>
		/// <param name="aSeriesOptions">Options for the series. Null for no overrides.</param>
		/// <param name="aBubblePercentRatio">Size of the bubbles, in percent of the default size.</param>
		/// <param name="aBubbleSizeType">What the size of a bubble stands for.</param>
		/// <param name="aIsBubble">True for a bubble chart, false for a scatter chart.</param>
		/// <param name="aShowNegativeBubbles">True if bubbles with negative size are drawn.</param>
		/// <param name="aHasShadow">True if the series have a shadow.</param>
		/// <param name="aDefaultLabel">Options for the data labels. Null for no data labels.</param>
		public TScatterChartOptions(int aAxisNumber, bool aChangeColorsOnEachSeries, int aZOrder, ChartSeriesOptions aSeriesOptions, int aBubblePercentRatio,
			TBubbleSizeType aBubbleSizeType, bool aIsBubble, bool aShowNegativeBubbles, bool aHasShadow, TDataLabel aDefaultLabel)
			: base(aIsBubble? TChartType.Bubble: TChartType.Scatter, aChangeColorsOnEachSeries, aAxisNumber, aZOrder, aSeriesOptions, aDefaultLabel)
		{
			BubblePercentRatio = aBubblePercentRatio;
			BubbleSizeType = aBubbleSizeType;
			ShowNegativeBubbles = aShowNegativeBubbles;
			HasShadow = aHasShadow;
		}

		/// <summary>
		/// Size of the bubbles, in percent of the default size.
		/// </summary>
		public int BubblePercentRatio { get; set; }

		/// <summary>
		/// What the size of a bubble stands for.
		/// </summary>
		public TBubbleSizeType BubbleSizeType { get; set; }

		/// <summary>
		/// True if bubbles with negative size are drawn.
		/// </summary>
		public bool ShowNegativeBubbles { get; set; }
	}
}
