namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writer of the xls record that opens the AutoFilter of a sheet and tells how many columns it has
	/// (AUTOFILTERINFO, record 0x009D).
	/// </summary>
	internal class TAutoFilterInfoRecord
	{
		/// <summary>
		/// Writes the AUTOFILTERINFO record for an AutoFilter of columnCount columns.
		/// </summary>
		internal static void TestIdMember(IXlsStreamWriter writer, int columnCount)
		{
			writer.MakeVariable(0x009D, 2);
			writer.ExpandNodes(checked((ushort)columnCount));
		}
	}
}
