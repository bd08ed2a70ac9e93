/*
 * Four report states numbered 0 to 3; RefKeywordRole is the default.
 */
namespace FlexCel.Report
{
    internal enum MockDatabase
    {
        RefKeywordRole = 0,
        BottomFiller = 1,
        OuterTryCount = 2,
        Implicit = 3
    }
}
