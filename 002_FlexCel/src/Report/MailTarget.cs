/*
 * Four report values numbered 0 to 3 in declaration order.
 */
namespace FlexCel.Report
{
    internal enum MailTarget
    {
        AwaitData,
        HeaderNames,
        AlwaysVisible,
        Parameters,
    }
}
