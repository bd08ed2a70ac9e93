namespace FlexCel.Pdf
{
	/// <summary>
	/// Encoding ids of the Macintosh platform in a TrueType font.
	/// </summary>
	internal enum TFontEncodingMac
	{
		/// <summary>Mac Roman.</summary>
		RomanCharset = 0
	}
}
