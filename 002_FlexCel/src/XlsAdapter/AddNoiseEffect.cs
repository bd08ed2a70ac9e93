namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// When a workbook updates its links to other workbooks on opening (the updateLinks option of an xlsx workbook).
	/// </summary>
	internal enum AddNoiseEffect
	{
		/// <summary>The user is asked (userSet); the default.</summary>
		NotModified = 0,

		/// <summary>Links are always updated (always).</summary>
		SimpleOperand = 1,

		/// <summary>Links are never updated (never).</summary>
		GotIndexes = 2
	}
}
