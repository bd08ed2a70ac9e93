namespace FlexCel.Pdf
{
	/// <summary>
	/// Encoding ids of the Microsoft platform in a TrueType font.
	/// </summary>
	internal enum TFontEncodingMS
	{
		/// <summary>Symbol font.</summary>
		Symbol = 0,

		/// <summary>Unicode BMP.</summary>
		UCS2 = 1,

		/// <summary>Full unicode.</summary>
		UCS4 = 10
	}
}
