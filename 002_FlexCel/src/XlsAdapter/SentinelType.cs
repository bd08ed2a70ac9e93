namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A cipher of the records of an encrypted xls file (the FILEPASS record names which one). It checks a
	/// password, encrypts or decrypts bytes at their position in the workbook stream, and writes the
	/// FILEPASS record that lets a reader check the password again.
	/// </summary>
	internal abstract class SentinelType
	{
		/// <summary>
		/// True when password opens the file. An empty password stands for the built-in default.
		/// </summary>
		internal abstract bool CharTest1(string password);

		/// <summary>
		/// Returns a copy of data where data[start..start+count] is transformed as bytes read at
		/// streamPosition of the stream.
		/// </summary>
		internal abstract byte[] Unassign(byte[] data, long streamPosition, int start, int count, int offset);

		/// <summary>
		/// Returns a copy of data where data[start..start+count] is transformed as bytes written at
		/// streamPosition of the stream.
		/// </summary>
		internal abstract byte[] ImageSections(byte[] data, long streamPosition, int start, int count, int offset);

		internal abstract byte UnquoteToken(byte value, long streamPosition, int offset);
		internal abstract ushort GetContructor(ushort value, long streamPosition, int offset);
		internal abstract uint TestCommit(uint value, long streamPosition, int offset);

		/// <summary>
		/// Size of the FILEPASS record that CollectNodes returns, header included.
		/// </summary>
		internal abstract int BuildMessage();

		/// <summary>
		/// The whole FILEPASS record (id, size and data) for this cipher.
		/// </summary>
		internal abstract byte[] CollectNodes();
	}
}
