/*
 * Forwards its id, byte block and BindingInit argument to HexFixture unchanged.
 */
namespace FlexCel.XlsAdapter
{
        internal class SsaForm : HexFixture
        {
            internal SsaForm(int HostScreen, byte[] SomeString, BindingInit InDocument)
                : base(HostScreen, SomeString, InDocument)
            {
            }
        }
}
