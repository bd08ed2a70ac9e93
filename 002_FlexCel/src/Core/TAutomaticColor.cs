using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Automatic colors.
	/// </summary>
	public enum TAutomaticColor
	{
		/// <summary>
		/// Not automatic.
		/// </summary>
		None = 0,

		/// <summary>
		/// Default foreground (text and lines).
		/// </summary>
		DefaultForeground = 1,

		/// <summary>
		/// Default background.
		/// </summary>
		DefaultBackground = 2,

		/// <summary>
		/// Automatic font color.
		/// </summary>
		Font = 3,

		/// <summary>
		/// Automatic sheet tab color.
		/// </summary>
		SheetTab = 4,

		/// <summary>
		/// Default chart foreground.
		/// </summary>
		DefaultChartForeground = 5,

		/// <summary>
		/// Default chart background.
		/// </summary>
		DefaultChartBackground = 6,

		/// <summary>
		/// Neutral chart color.
		/// </summary>
		ChartNeutralColor = 7,

		/// <summary>
		/// Tooltip text.
		/// </summary>
		TooltipText = 8
	}
}
