/*
 * Holds no state; NewCoClass just returns a new empty instance.
 */
namespace FlexCel.XlsAdapter
{
    class TcpMessage 
	{
		public TcpMessage NewCoClass()
		{
			return new TcpMessage();
		}
	}
}
