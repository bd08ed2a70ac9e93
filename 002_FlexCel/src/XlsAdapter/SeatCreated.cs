/*
 * Forwards its id, byte block and BindingInit argument to HexFixture unchanged.
 */
namespace FlexCel.XlsAdapter
{
        internal class SeatCreated : HexFixture
        {
            internal SeatCreated(int LogDate, byte[] FullJobName, BindingInit TcpPort)
                : base(LogDate, FullJobName, TcpPort)
            {
            }
        }
}
