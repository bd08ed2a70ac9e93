namespace FlexCel.Core
{
	/// <summary>
	/// Options of one entry of a chart legend.
	/// </summary>
	public class TLegendEntryOptions
	{
		/// <summary>
		/// Creates the entry options.
		/// </summary>
		/// <param name="aEntryDeleted">True if the entry is not shown.</param>
		/// <param name="aTextFormat">Format of the text of the entry.</param>
		public TLegendEntryOptions(bool aEntryDeleted, TChartTextOptions aTextFormat)
		{
			EntryDeleted = aEntryDeleted;
			TextFormat = aTextFormat;
		}

		/// <summary>
		/// True if the entry is not shown.
		/// </summary>
		public bool EntryDeleted { get; set; }

		/// <summary>
		/// Format of the text of the entry.
		/// </summary>
		public TChartTextOptions TextFormat { get; set; }
	}
}
