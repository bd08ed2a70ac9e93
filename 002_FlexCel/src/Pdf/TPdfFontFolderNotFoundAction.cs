namespace FlexCel.Pdf
{
	/// <summary>
	/// What to do when the font folder can not be found.
	/// </summary>
	public enum TPdfFontFolderNotFoundAction
	{
		/// <summary>Use the action of the global setting, or ignore the missing folder if that is not set either.</summary>
		DefaultBehavior,

		/// <summary>Throw an exception.</summary>
		Error,

		/// <summary>Go on without the fonts of that folder.</summary>
		Ignore
	}
}
