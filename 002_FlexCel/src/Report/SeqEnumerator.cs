#pragma warning disable 109

namespace FlexCel.Report
{
	/// <summary>
	/// Declaration order differs from value order. The values are 0 to 5 plus 1000 and 1001, so the
	/// members do not form one contiguous range.
	/// </summary>
	enum SeqEnumerator
	{
		ColonRole = 0x000003E8, // ColonRole
		TempDir = 0x00000002, // TempDir
		ReaderField = 0x00000004, // ReaderField
		Buckets = 0x00000003, // Buckets
		LockedToETag = 0x00000005, // LockedToETag
		ErrMsgFormat = 0x00000000, // ErrMsgFormat
		EqualityRole = 0x00000001, // EqualityRole
		Subscriptions = 0x000003E9, // Subscriptions
	} ; // SeqEnumerator
} // namespace FlexCel.Report
