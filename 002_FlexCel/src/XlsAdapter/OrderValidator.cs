/*
 * Passes its three constructor arguments unchanged to XmlFormatter and adds nothing else.
 */
namespace FlexCel.XlsAdapter
{
    internal class OrderValidator: XmlFormatter
    {
        internal OrderValidator(int LockToken, byte[] ScopeCompleted, TFormulaChain DrawFrame)
            : base(LockToken, ScopeCompleted, DrawFrame)
        {
        }
    }
}
