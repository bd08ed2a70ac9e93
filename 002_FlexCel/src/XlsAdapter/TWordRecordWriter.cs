namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base of the writers of the xls records that hold one 16-bit value (default column width,
	/// standard width, calculation count, print scaling and the like).
	/// </summary>
	internal class TWordRecordWriter
	{
		/// <summary>
		/// The size of such a record in the file: its 4-byte header and 2 bytes of data.
		/// </summary>
		internal static int EqualBytes()
		{
			return 6;
		}
	}
}
