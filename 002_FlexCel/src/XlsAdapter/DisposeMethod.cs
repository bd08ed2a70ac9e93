/*
 * Six adapter states numbered 0 to 5; TransactionEnd is the default.
 */
namespace FlexCel.XlsAdapter
{
    internal enum DisposeMethod
    {
        TransactionEnd = 0,
        ValuesSet = 1,
        DefaultShown = 2,
        FirstLeft = 3,
        Fsync = 4,
        EventAddition = 5
    }
}
