/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class QuartzServer : HexFixture
        {
            internal QuartzServer(int LastExtentSize, byte[] AutoScroll, BindingInit TypeElements)
                : base(LastExtentSize, AutoScroll, TypeElements)
            {
            }
        }
}
