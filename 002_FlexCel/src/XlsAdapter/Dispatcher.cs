/*
 * Forwards its id, byte block and BindingInit argument to HexFixture and adds no behaviour.
 */
namespace FlexCel.XlsAdapter
{
        internal class Dispatcher : HexFixture
        {
            internal Dispatcher(int PrimaryMail, byte[] Transition, BindingInit TabsToSpaces)
                : base(PrimaryMail, Transition, TabsToSpaces)
            {
            }
        }
}
