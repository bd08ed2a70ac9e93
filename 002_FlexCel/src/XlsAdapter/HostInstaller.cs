/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class HostInstaller : HexFixture
        {
            internal HostInstaller(int CanonicalName, byte[] ReadWindow, BindingInit AutoLoggerName)
                : base(CanonicalName, ReadWindow, AutoLoggerName)
            {
            }
        }
}
