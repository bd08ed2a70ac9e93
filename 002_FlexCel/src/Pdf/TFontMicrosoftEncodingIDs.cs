namespace FlexCel.Pdf
{
	/// <summary>
	/// Encoding ids of the Microsoft platform in a TrueType font.
	/// </summary>
	internal enum TFontMicrosoftEncodingIDs
	{
		/// <summary>Symbol font.</summary>
		UnicodeSymbol = 0,

		/// <summary>Unicode BMP.</summary>
		USUnicode = 1,

		/// <summary>Full unicode.</summary>
		USUnicode4Byte = 10
	}
}
