/*
 * Values run from two to five, so default(StatsContainer) matches no name.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal enum StatsContainer
    {
        BaseCommitRev = 2,
        RareFields = 3,
        MoveBack = 4,
        JsonSettings = 5,
    }
}
