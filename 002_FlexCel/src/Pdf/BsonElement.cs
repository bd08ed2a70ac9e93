/*
 * Maps internal names to fixed 32-bit integer codes. Zero is the only small value, and every other
 * value is a large explicit constant.
 */
namespace FlexCel.Pdf
{
	internal enum BsonElement
	{
		/// <summary>
		/// Being zero, this is the member that default(BsonElement) and any uninitialized field
		/// hold.
		/// </summary>
		NotModified304 = 0,

		/// <summary>
		/// Every value below is written out explicitly, so reordering or inserting members leaves
		/// the existing codes unchanged.
		/// </summary>
		OrderTotal = 1819570785,
		Gen0ItemsCount = 1819570797,
		IsFolder = 1718772067,
		Outputs = 1853189490,
		PreferTable = 1684959085,
		SkipCheck = 1819239276,
		LeafFlag = 1667460464,
		StartTimeOfDay = 1886545254,
		GradientOutput = 1651275622,
		EnvVar1Key = 1633842790,
		TheCall = 1886614630,
		IsHealthy = 1667654002,
		CreateOnly = 1886545267,
		PopupHeight = 1633842803,
		Shift = 1651275635,
		DefaultCharset = 1886614643,
		ItemsKey = 1684632436,
		RequireMaster = 1633842797,
		Original = 1651275629,
		XMsVersion = 1835102827,
		TextMiddle = 1835756907,
		HashEquivKey = 1919707495,
		InXmlTag = 1667329140,
		StartLineKey = 1668049255,
		WriteEncoding = 1668641395,
		Preferred32Bit = 1801810542,
		HeightPattern = 1818847073,
		UITypeUri = 1919118452,
	}
}
