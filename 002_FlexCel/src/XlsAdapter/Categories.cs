/*
 * Categories adds nothing to OAuthToken; its constructor passes all three arguments unchanged to
 * the base.
 */
namespace FlexCel.XlsAdapter
{
    internal class Categories: OAuthToken
    {
        internal Categories(int highValue, byte[] data , DebuggerObject code)
            : base(highValue, data , code)
        {

        }
    }
}
