using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The records at the start of the global section that tell how the file may be opened and by
	/// whom: the write protection, the file sharing options (read-only recommended, the reservation
	/// password and the user who set it), the block of interface records and the name of the user who
	/// last wrote the file. A record the file does not have is null.
	/// </summary>
	internal class FileAccessRecords
	{
		/// <summary>The WRITEPROT record.</summary>
		internal TWriteProtRecord CommandStore;

		/// <summary>The name of the user who last wrote the file.</summary>
		internal SeqReadResult HashVal;

		/// <summary>The FILESHARING record.</summary>
		internal Interface Impulse;

		/// <summary>
		/// The records of the interface block, from its header to its end, kept as they are.
		/// </summary>
		internal readonly TRecordList Mappings = new TRecordList();
	}
}
