namespace FlexCel.Pdf
{
	/// <summary>
	/// Platform ids of the cmap and name tables of a TrueType font.
	/// </summary>
	internal enum TFontTablePlatformIDs
	{
		/// <summary>Unicode platform.</summary>
		Unicode = 0,

		/// <summary>Macintosh platform.</summary>
		Apple = 1,

		/// <summary>Microsoft platform.</summary>
		Microsoft = 3
	}
}
