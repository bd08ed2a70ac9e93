namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writer of the xls record that tells whether a sheet is centered vertically on the printed page
	/// (VCENTER, record 0x0084).
	/// </summary>
	internal class TVCenterRecord : TFlagRecord
	{
		/// <summary>
		/// Writes the VCENTER record: 1 when the sheet is centered vertically, else 0.
		/// </summary>
		internal static void NewPartition(IXlsStreamWriter writer, bool centered)
		{
			writer.MakeVariable(0x0084, 2);
			writer.ExpandNodes(centered ? (ushort)1 : (ushort)0);
		}
	}
}
