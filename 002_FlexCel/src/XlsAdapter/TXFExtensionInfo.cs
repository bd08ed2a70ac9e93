using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// What the global section of an xls file says about its cell formats, collected while it loads:
	/// the count and checksum of the XFCRC record, and the XFEXT records that extend the formats. The
	/// extensions are applied only when the count and checksum match those of the XF records the loader
	/// read, so a file changed by an application that does not know them keeps its plain formats.
	/// </summary>
	internal class TXFExtensionInfo
	{
		/// <summary>
		/// Number of XF records the XFCRC record was computed for.
		/// </summary>
		internal int DoMarkTask;

		/// <summary>
		/// Checksum of the XF records, as the XFCRC record stores it.
		/// </summary>
		internal uint Sizeof;

		/// <summary>
		/// The XFEXT records, in the order they were read.
		/// </summary>
		internal readonly List<TableOperation> MainGrid = new List<TableOperation>();
	}
}
