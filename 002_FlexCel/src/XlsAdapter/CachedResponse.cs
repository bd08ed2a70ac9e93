/*
 * Declares CachedResponse, three sequential codes numbered 0 to 2.
 */
namespace FlexCel.XlsAdapter
{
    internal enum CachedResponse
    {
        SubHeaps = 0x0,
        NextQueueNum = 0x1,
        Iso8601 = 0x2
    }
}
