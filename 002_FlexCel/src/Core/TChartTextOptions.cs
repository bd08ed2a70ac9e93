namespace FlexCel.Core
{
	/// <summary>
	/// Font, color, alignment and rotation of a text in a chart.
	/// </summary>
	public class TChartTextOptions
	{
		/// <summary>Font of the text.</summary>
		public TFlxChartFont Font { get; set; }

		/// <summary>Fill of the text. Null for the font color.</summary>
		public ChartFillOptions TextColor { get; set; }

		/// <summary>Background of the text.</summary>
		public TBackgroundMode BackgroundMode { get; set; }

		/// <summary>Horizontal alignment.</summary>
		public THFlxAlignment HAlign { get; set; }

		/// <summary>Vertical alignment.</summary>
		public TVFlxAlignment VAlign { get; set; }

		/// <summary>Rotation in degrees. Null for automatic.</summary>
		public int? Rotation { get; set; }

		/// <summary>
		/// Returns a copy of these options. The font is copied too.
		/// </summary>
		public TChartTextOptions Clone()
		{
			TChartTextOptions Result = (TChartTextOptions)MemberwiseClone();
			if (Font != null) Result.Font = (TFlxChartFont)Font.Clone();
			return Result;
		}
	}
}
