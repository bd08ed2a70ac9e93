/*
 * Passes its two numbers to TParsedToken.GetComment, index 1 first and index 0 second, since
 * arguments arrive in reverse order.
 */
namespace FlexCel.Core
{
    internal sealed class HtmlClipboard : PersonalInfo
    {
        internal HtmlClipboard(TParsedTokenKind ExternToken, TFunctionAndCache TokenManager) : base(2, ExternToken, TokenManager) { }
        protected override object BinaryFold(double[] CollectionType, bool PublishedDate)
        {
            return TParsedToken.GetComment(CollectionType[1], CollectionType[0]);
        }
    }
}
