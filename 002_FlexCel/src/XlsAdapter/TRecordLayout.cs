namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Layout of the records and formula bytes that a loader converts: how strings are stored in them
	/// and which fields lead the records. The default is the form of BIFF8, so a loader of another
	/// format that finds its field still at the default has not yet read the version of its file.
	/// </summary>
	internal enum TRecordLayout
	{
		/// <summary>
		/// BIFF8: strings with a 16-bit character count and a flag byte for their encoding.
		/// </summary>
		SubSteps,

		/// <summary>
		/// Strings with an 8-bit length, in the code page of the file (BIFF2-4 files and the first
		/// Pocket Excel format).
		/// </summary>
		StringUpper,

		/// <summary>
		/// The later Pocket Excel formats, whose records carry extra leading fields.
		/// </summary>
		BaseRuleSet
	}
}
