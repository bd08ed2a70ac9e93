/*
 * MockDatabase subclass whose constructor only passes its three arguments to the base.
 */
namespace FlexCel.XlsAdapter
{
	internal class DbProvider : MockDatabase
	{
		internal DbProvider(int HasError, byte[] DivisibleBy, TXFExtensionInfo BufferedEvents): base(HasError, DivisibleBy, BufferedEvents)
		{
		}
	}
}
