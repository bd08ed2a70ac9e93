using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A font used in a chart: a cell font plus the scale it is drawn with.
	/// </summary>
	public class TFlxChartFont: ICloneable
	{
		/// <summary>
		/// Creates a chart font with a default cell font and scale 1.
		/// </summary>
		public TFlxChartFont()
		{
			Font = new TFlxFont();
			Scale = 1;
		}

		/// <summary>
		/// Creates a chart font with scale 1.
		/// </summary>
		/// <param name="aFont">The font.</param>
		public TFlxChartFont(TFlxFont aFont)
		{
			Font = aFont;
			Scale = 1;
		}

		/// <summary>
		/// The font.
		/// </summary>
		public TFlxFont Font { get; set; }

		/// <summary>
		/// Scale the font is drawn with; 1 for its own size.
		/// </summary>
		public double Scale { get; set; }

		/// <summary>
		/// True if this font was not set in the file, but calculated from the default fonts of the chart.
		/// </summary>
		public bool IsCalculated { get; set; }

		/// <summary>
		/// Returns a copy of this font. The cell font is copied too.
		/// </summary>
		public object Clone()
		{
			TFlxChartFont Result = new TFlxChartFont(Font == null ? null : (TFlxFont)Font.Clone());
			Result.Scale = Scale;
			Result.IsCalculated = IsCalculated;
			return Result;
		}
	}
}
