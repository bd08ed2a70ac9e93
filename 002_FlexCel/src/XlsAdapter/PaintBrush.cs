#pragma warning disable 109

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Values run contiguously from 0 to 4, and Ovlops is the default.
	/// </summary>
	enum PaintBrush
	{
		Ovlops = 0x00000000, // Ovlops
		CommitCount = 0x00000001, // CommitCount
		EncMap = 0x00000002, // EncMap
		FINALLY = 0x00000003,
		Installers = 0x00000004, // Installers
	} ; // PaintBrush
} // namespace FlexCel.XlsAdapter
