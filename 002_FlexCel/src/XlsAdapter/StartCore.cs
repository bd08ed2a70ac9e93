/*
 * StartCore adds nothing to OAuthToken; its constructor passes all three arguments unchanged to
 * the base.
 */
namespace FlexCel.XlsAdapter
{
    internal class StartCore: OAuthToken
    {
        internal StartCore(int highValue, byte[] data , DebuggerObject code)
            : base(highValue, data , code)
        {
        }
    }
}
