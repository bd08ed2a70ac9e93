/*
 * Enum backed by ulong that holds fixed numeric codes, with UrlElement as zero. The values are
 * neither contiguous nor sorted.
 */
namespace FlexCel.Pdf
{
	internal enum Service2 : ulong
	{
		UrlElement = 0,
		EmailLabel = 67239945,
        IsVirtualCall = 67174410,
        /// <summary>
        /// BadGateway, DumpRequest and MonitorEnter take three consecutive values.
        /// </summary>
        BadGateway = 16777217,
        DumpRequest = 16777218,
        MonitorEnter = 16777219,
        ActionType = 67239942,
		Painting = 335544325,
		CaretRectangle = 67633160,
		FailFace = 67371016,
        PackageLength = 604110856,
        SignedExpiry = 67174408,
        ProxyDefault = 201326599,
        ValueOption = 637665288,
        Converted = 100728840
	}
}
