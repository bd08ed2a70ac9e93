namespace FlexCel.Core
{
	/// <summary>
	/// Range options of a category axis.
	/// </summary>
	public class TAxisRangeOptions
	{
		/// <summary>
		/// Creates the range options.
		/// </summary>
		/// <param name="aLabelFrequency">Draw a label every this number of categories.</param>
		/// <param name="aTickFrequency">Draw a tick mark every this number of categories.</param>
		/// <param name="aValueAxisBetweenCategories">If true, the value axis crosses between categories.</param>
		/// <param name="aValueAxisAtMaxCategory">If true, the value axis crosses at the last category.</param>
		/// <param name="aReverseCategories">If true, the categories are drawn in reverse order.</param>
		public TAxisRangeOptions(int aLabelFrequency, int aTickFrequency, bool aValueAxisBetweenCategories, bool aValueAxisAtMaxCategory, bool aReverseCategories)
			: this(aLabelFrequency, aTickFrequency, aValueAxisBetweenCategories, aValueAxisAtMaxCategory, aReverseCategories, true)
		{
		}

		/// <summary>
		/// Creates the range options.
		/// </summary>
		/// <param name="aLabelFrequency">Draw a label every this number of categories.</param>
		/// <param name="aTickFrequency">Draw a tick mark every this number of categories.</param>
		/// <param name="aValueAxisBetweenCategories">If true, the value axis crosses between categories.</param>
		/// <param name="aValueAxisAtMaxCategory">If true, the value axis crosses at the last category.</param>
		/// <param name="aReverseCategories">If true, the categories are drawn in reverse order.</param>
		/// <param name="aMultiLevelLabels">If true, categories with more than one level draw a label for each level.</param>
		public TAxisRangeOptions(int aLabelFrequency, int aTickFrequency, bool aValueAxisBetweenCategories, bool aValueAxisAtMaxCategory, bool aReverseCategories, bool aMultiLevelLabels)
		{
			LabelFrequency = aLabelFrequency;
			TickFrequency = aTickFrequency;
			ValueAxisBetweenCategories = aValueAxisBetweenCategories;
			ValueAxisAtMaxCategory = aValueAxisAtMaxCategory;
			ReverseCategories = aReverseCategories;
			MultiLevelLabels = aMultiLevelLabels;
		}

		/// <summary>Draw a label every this number of categories.</summary>
		public int LabelFrequency { get; set; }

		/// <summary>Draw a tick mark every this number of categories.</summary>
		public int TickFrequency { get; set; }

		/// <summary>If true, the value axis crosses between categories.</summary>
		public bool ValueAxisBetweenCategories { get; set; }

		/// <summary>If true, the value axis crosses at the last category.</summary>
		public bool ValueAxisAtMaxCategory { get; set; }

		/// <summary>If true, the categories are drawn in reverse order.</summary>
		public bool ReverseCategories { get; set; }

		/// <summary>If true, categories with more than one level draw a label for each level.</summary>
		public bool MultiLevelLabels { get; set; }
	}
}
