/*
 * Declares an internal enumeration of five members valued 0 to 4; the trailing comma is allowed.
 */
namespace FlexCel.Render
{
	internal enum OrderType
	{
		RidOfField,
		FirstName,
		FakeDnsIpsCmd,
		OffPad,
		ChannelTypeTcp,
	}
}
