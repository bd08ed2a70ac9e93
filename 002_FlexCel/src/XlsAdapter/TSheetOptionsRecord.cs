namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Writer of the xls record of the sheet options word (WSBOOL, record 0x0081): the page breaks, dialog,
	/// outline and fit-to-page flags of <see cref="OrMatcher"/>, in 2 bytes of data.
	/// </summary>
	internal class TSheetOptionsRecord : TFlagRecord
	{
		/// <summary>
		/// Writes the options of a sheet as its WSBOOL record.
		/// </summary>
		internal static void TestOut(IXlsStreamWriter writer, OrMatcher options)
		{
			writer.MakeVariable(0x0081, 2);
			writer.ExpandNodes((ushort)options.OptionFlags);
		}

		/// <summary>
		/// The size of the record in the file: its 4-byte header and the 2 bytes of the options word.
		/// </summary>
		internal static long KeyDown4()
		{
			return SourceFor();
		}
	}
}
