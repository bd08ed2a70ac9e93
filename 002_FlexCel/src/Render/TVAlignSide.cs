namespace FlexCel.Render
{
	/// <summary>
	/// Vertical position of a text in its cell or shape.
	/// </summary>
	internal enum TVAlignSide
	{
		/// <summary>
		/// Top.
		/// </summary>
		NegPattern,

		/// <summary>
		/// Middle.
		/// </summary>
		DeviceSubtype,

		/// <summary>
		/// Bottom.
		/// </summary>
		InDoubleQuote
	}
}
