namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// When a workbook updates its links to other workbooks on opening (the updateLinks attribute
	/// of the workbook properties). The values are the ones of the xls BookExt record.
	/// </summary>
	internal enum TUpdateLinks
	{
		/// <summary>
		/// The user is asked ("userSet", the default).
		/// </summary>
		NotModified = 0,

		/// <summary>
		/// Links are never updated ("never").
		/// </summary>
		GotIndexes = 1,

		/// <summary>
		/// Links are always updated, without asking ("always").
		/// </summary>
		SimpleOperand = 2
	}
}
