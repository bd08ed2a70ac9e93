/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class ClusterManager : HexFixture
        {
            internal ClusterManager(int BindingCreator, byte[] LibraryVersion, BindingInit Lastname)
                : base(BindingCreator, LibraryVersion, Lastname)
            {
            }
        }
}
