/*
 * Starts numbering at 2 and runs to 5, so default zero names no member.
 */
namespace FlexCel.XlsAdapter
{
	internal enum ConfigA
	{
		GetKw = 2,
		COMMITTED = 3,
		Embedded = 4,
		EventXml = 5
    }
}
