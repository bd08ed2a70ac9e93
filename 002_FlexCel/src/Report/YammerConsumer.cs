/*
 * Two negative report codes; default(YammerConsumer) is 0, which matches neither member.
 */
namespace FlexCel.Report
{
    internal enum YammerConsumer
    {
        INTEGER = -1,
        GetCount = -2
    }
}
