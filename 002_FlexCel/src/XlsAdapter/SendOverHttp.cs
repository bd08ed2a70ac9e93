/*
 * Adds no members; its constructor passes all three arguments to SomeController.
 */
namespace FlexCel.XlsAdapter
{
    internal class SendOverHttp : SomeController
    {
		internal SendOverHttp(int AsBsonArray, byte[] Expando, OptionValue DotToken)
            : base(AsBsonArray, Expando, DotToken)
        {
        }
    }
}
