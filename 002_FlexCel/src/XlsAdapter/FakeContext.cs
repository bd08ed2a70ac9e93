/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class FakeContext : HexFixture
        {
            internal FakeContext(int ObjectsLoaded, byte[] CheckSum, BindingInit OutputProp)
                : base(ObjectsLoaded, CheckSum, OutputProp)
            {
            }
        }
}
