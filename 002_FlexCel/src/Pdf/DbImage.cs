#pragma warning disable 109

namespace FlexCel.Pdf
{
	/// <summary>
	/// The values are large and not sequential, so nothing may assume a contiguous range or compute
	/// members by arithmetic.
	/// </summary>
	enum DbImage
	{
		/// <summary>
		/// Only this member is zero, so default(DbImage) and an unset field both read as
		/// LogsEnabled.
		/// </summary>
		LogsEnabled = 0, // LogsEnabled
		/// <summary>
		/// Neighbouring members differ by small amounts, for example 1819570785 and 1819570797, so
		/// a single changed digit maps a value onto another member or onto none.
		/// </summary>
		CompactKey = 1819570785, // CompactKey
		Binary = 1819570797, // Binary
		CharacterUpper = 1718772067, // CharacterUpper
		HasValue = 1853189490, // HasValue
		PencilTipSize = 1684959085, // PencilTipSize
		Prepares2 = 1819239276, // Prepares2
		IssueDate = 1667460464, // IssueDate
		YyVals = 1886545254, // YyVals
		NameField = 1651275622, // NameField
		Processor = 1633842790, // Processor
		IteratorBody = 1886614630, // IteratorBody
		YubicoButton = 1667654002, // YubicoButton
		AddressTaken = 1886545267, // AddressTaken
		DefaultParser = 1633842803, // DefaultParser
		Selection = 1651275635, // Selection
		MethodImpl = 1886614643, // MethodImpl
		Storey = 1684632436, // Storey
		DefaultX = 1633842797, // DefaultX
		SnOmapToSrc = 1651275629, // SnOmapToSrc
		UpdateUrl = 1835102827, // UpdateUrl
		LocationResult = 1835756907, // LocationResult
		BeginColumn = 1919707495, // BeginColumn
		Localizer = 1667329140, // Localizer
		BytesPerRead = 1668049255, // BytesPerRead
		SButton = 1668641395, // SButton
		CtorCache = 1801810542, // CtorCache
		Person = 1818847073, // Person
		TenGen = 1919118452, // TenGen
	} ; // DbImage
} // namespace FlexCel.Pdf
