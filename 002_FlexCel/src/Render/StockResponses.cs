/*
 * Pairs a LeafReal80 value with an image format, both fixed at construction.
 */
namespace FlexCel.Render
{
    internal class StockResponses
    {
        internal LeafReal80 AwaitingReady;
        internal THtmlImageFormat Ptrmode;

        internal StockResponses(LeafReal80 TokenValue, THtmlImageFormat PackageId)
        {
            AwaitingReady = TokenValue;
            Ptrmode = PackageId;
        }
    }
}
