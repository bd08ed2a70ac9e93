/*
 * HZTerms, IsImplicit and TimeTriggers take 0 to 2; the rest are explicit, from 18 up to 0x24
 * (36).
 */
namespace FlexCel.XlsAdapter
{
	internal enum ArraySpecifier
	{
		HZTerms,
		IsImplicit,
		TimeTriggers,
		Cancel = 18,
		NextFireTime = 20,
		DefaultHost = 0x18,
		MdPublic = 0x1c,
		Label4 = 0x20,
		Intrinsic = 33,
		BuildExecute = 34,
		ShouldEmbedUrl = 35,
		Platform = 0x24,
	}
}
