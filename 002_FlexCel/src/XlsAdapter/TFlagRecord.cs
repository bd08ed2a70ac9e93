namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Base of the writers of the xls records that hold one 16-bit flag, written as 1 for true and
	/// 0 for false (print headers, print grid lines, grid set, calculation flags and the like).
	/// </summary>
	internal class TFlagRecord
	{
		/// <summary>
		/// The size of such a record in the file: its 4-byte header and 2 bytes of data.
		/// </summary>
		internal static int SourceFor()
		{
			return 6;
		}
	}
}
