namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// How a shape shows in black and white (the shape option bWMode).
	/// </summary>
	internal enum TBlackWhiteMode
	{
		/// <summary>In its colours.</summary>
		Color = 0,
		/// <summary>As the application decides.</summary>
		Automatic = 1,
		/// <summary>In shades of gray.</summary>
		GrayScale = 2,
		/// <summary>In light shades of gray.</summary>
		LightGrayScale = 3,
		/// <summary>In inverted shades of gray.</summary>
		InverseGray = 4,
		/// <summary>Gray fill with a black outline.</summary>
		GrayOutline = 5,
		/// <summary>Black text and lines, no fill.</summary>
		BlackTextLine = 6,
		/// <summary>White fill with black text and lines.</summary>
		HighContrast = 7,
		/// <summary>All black.</summary>
		Black = 8,
		/// <summary>All white.</summary>
		White = 9,
		/// <summary>Not shown.</summary>
		DontShow = 10
	}
}
