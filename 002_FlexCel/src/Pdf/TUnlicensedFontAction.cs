namespace FlexCel.Pdf
{
	/// <summary>
	/// What to do when the license of a font does not allow embedding it.
	/// </summary>
	public enum TUnlicensedFontAction
	{
		/// <summary>Throw an exception.</summary>
		Error,

		/// <summary>Embed the font anyway and report a warning.</summary>
		Ignore,

		/// <summary>Do not embed the font, replace it and report a warning.</summary>
		Replace
	}
}
