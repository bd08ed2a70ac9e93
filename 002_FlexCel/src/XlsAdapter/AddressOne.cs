/*
 * Four members with implicit values 0 to 3, in declaration order.
 */
namespace FlexCel.XlsAdapter
{
	internal enum AddressOne
	{
		StateHandler,
		TestContainer,
		TypeSystem,
		ShowCmd,
	}
}
