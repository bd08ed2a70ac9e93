/*
 * Adds no members; its constructor forwards all three arguments to SomeController.
 */
namespace FlexCel.XlsAdapter
{
    internal class StringCrypto : SomeController
    {
		internal StringCrypto(int InvokeMethod, byte[] AllEvents1, OptionValue SasToken)
            : base(InvokeMethod, AllEvents1, SasToken)
        {
        }
    }
}
