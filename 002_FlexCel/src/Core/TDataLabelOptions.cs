namespace FlexCel.Core
{
	/// <summary>
	/// What a data label shows and where.
	/// </summary>
	public class TDataLabelOptions
	{
		/// <summary>Where the label is placed.</summary>
		public TDataLabelPosition Position { get; set; }

		/// <summary>Where the text of the label comes from.</summary>
		public TLabelDataValue DataType { get; set; }

		/// <summary>If true, the color of the text is automatic.</summary>
		public bool AutoColor { get; set; }

		/// <summary>If true, the label is removed.</summary>
		public bool Deleted { get; set; }

		/// <summary>If true, the label (a title) can be drawn over the plot area.</summary>
		public bool CanOverlapWithChart { get; set; }

		/// <summary>Text between the parts of the label. Null for the default.</summary>
		public string Separator { get; set; }

		/// <summary>If true, the legend key is shown next to the label.</summary>
		public bool ShowLegendKey { get; set; }

		/// <summary>If true, the value is shown.</summary>
		public bool ShowValues { get; set; }

		/// <summary>If true, the category is shown.</summary>
		public bool ShowCategories { get; set; }

		/// <summary>If true, the percent is shown (pie charts).</summary>
		public bool ShowPercents { get; set; }

		/// <summary>If true, the bubble size is shown (bubble charts).</summary>
		public bool ShowBubbles { get; set; }

		/// <summary>If true, the series name is shown.</summary>
		public bool ShowSeriesName { get; set; }

		/// <summary>If true, the values of the data labels range are shown.</summary>
		public bool ShowDataLabelsRange { get; set; }

		/// <summary>
		/// Returns a copy of these options.
		/// </summary>
		public TDataLabelOptions Clone()
		{
			return (TDataLabelOptions)MemberwiseClone();
		}
	}
}
