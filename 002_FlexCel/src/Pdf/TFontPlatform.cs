namespace FlexCel.Pdf
{
	/// <summary>
	/// Platform ids of the cmap and name tables of a TrueType font.
	/// </summary>
	internal enum TFontPlatform
	{
		/// <summary>Unicode platform.</summary>
		UniCodeID = 0,

		/// <summary>Macintosh platform.</summary>
		MacintoshID = 1,

		/// <summary>Microsoft platform.</summary>
		MicrosoftID = 3
	}
}
