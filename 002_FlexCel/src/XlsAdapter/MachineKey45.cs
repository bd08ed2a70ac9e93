namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writer of the xls record that tells whether a sheet is centered horizontally on the printed page
	/// (HCENTER, record 0x0083).
	/// </summary>
	internal class MachineKey45 : TFlagRecord
	{
		/// <summary>
		/// Writes the HCENTER record: 1 when the sheet is centered horizontally, else 0.
		/// </summary>
		internal static void LaunchProcess(IXlsStreamWriter writer, bool centered)
		{
			writer.MakeVariable(0x0083, 2);
			writer.ExpandNodes(centered ? (ushort)1 : (ushort)0);
		}
	}
}
