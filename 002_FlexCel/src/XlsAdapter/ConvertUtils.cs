/*
 * Seven members with implicit values 0 through 6, in declaration order.
 */
namespace FlexCel.XlsAdapter
{
	internal enum ConvertUtils
	{
		Gen2ItemsCount,
		NamedEnum,
		AfterStop,
		ShowPins,
		UriPriority,
		MsgAddEvent,
		Ldflda,
	}
}
