/*
 * Maps named members to fixed ulong codes, most written as decimal literals and some in hex.
 */
namespace FlexCel.Pdf
{
	internal enum NullAccessor : ulong
	{
		/// <summary>
		/// No initializer, so this first member is 0.
		/// </summary>
		ILanguage,
		Fileid = 67239945,
		LinkRegex = 67174410,
		Numeric = 0x1000001,
		StateClient = 0x1000002,
		VimBufferData = 0x1000003,
		FullyTrusted = 67239942,
		CurToken = 0x14000005,
		NWButton = 67633160,
		TheDescription = 67371016,
		HaveName = 604110856,
		PERCENT = 67174408,
		DummyNamespace = 0xc000007,
		NsKey = 637665288,
		IsCrossDomain = 100728840,
	}
}
