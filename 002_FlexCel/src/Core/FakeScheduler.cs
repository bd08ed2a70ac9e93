/*
 * Names seven int-backed values, from Shipped as 0 through ShowNextEvent as 6, in declaration
 * order.
 */
namespace FlexCel.Core
{
    internal enum FakeScheduler
    {
        Shipped,
        GenericFailure,
        FirstLeft,
        NumSizes,
        UrlSuffix,
        MarginControl,
        ShowNextEvent
    }
}
