/*
 * Expired is -1, and the remaining members run explicitly from 0 to 3.
 */
namespace FlexCel.XlsAdapter
{
	internal enum BookmarkBase
	{
		Expired = -1,
		CorrId = 0,
		DeprecatedSize = 1,
		VanityUri = 2,
		AgeLabel = 3,
	}
}
