/*
 * Covers values 4 to 15 with 12 skipped, so default zero names no member.
 */
namespace FlexCel.XlsAdapter
{
	internal enum AssetBase
	{
		LastFileName = 4,
		File1Contents = 5,
		BeginColumn = 6,
		TheHarness = 7,
		Chunk = 8,
		Creators = 9,
		UnquotedString = 10,
		SelfId = 11,
		DumpRequest = 13,
		Factorys = 14,
		DataScopeUris = 15
	}
}
