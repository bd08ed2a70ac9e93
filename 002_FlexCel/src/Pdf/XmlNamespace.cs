/*
 * Names fixed int codes; ReadAccess is the implicit zero and every other member carries its own
 * explicit, distinct positive value.
 */
namespace FlexCel.Pdf
{
	internal enum XmlNamespace
	{
		/// <summary>
		/// Zero, so a default or unset value reads as ReadAccess.
		/// </summary>
		ReadAccess,
		/// <summary>
		/// Every value from here on is explicit, so reordering members leaves it unchanged.
		/// </summary>
		NeverVerify = 1819570785,
		ThreadId = 1819570797,
		Synch = 1718772067,
		DefaultWidth = 1853189490,
		LeaseLost = 1684959085,
		PrevSibling = 1819239276,
		NoBody = 1667460464,
		ReturnUrlKey = 1886545254,
		NestedTypes = 1651275622,
		ZoneNumeric = 1633842790,
		SecconSize = 1886614630,
		Section = 1667654002,
		Edited = 1886545267,
		TryKeywordRole = 1633842803,
		Cancelled = 1651275635,
		InnerObjects = 1886614643,
		StateBusy = 1684632436,
		OriginalBounds = 1633842797,
		Opportunities = 1651275629,
		SpinButton = 1835102827,
		Fsync = 1835756907,
		Observations = 1919707495,
		TypeArguments = 1667329140,
		ToolbarTop = 1668049255,
		JsonEncoded = 1668641395,
		Interfaces = 1801810542,
		Mode32 = 1818847073,
		Mottos = 1919118452,
	}
}
