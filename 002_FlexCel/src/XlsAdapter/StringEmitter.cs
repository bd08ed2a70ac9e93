/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class StringEmitter : HexFixture
        {
            internal StringEmitter(int IsInNativeCode, byte[] StatusBarText, BindingInit HasAwait)
                : base(IsInNativeCode, StatusBarText, HasAwait)
            {
            }
        }
}
