/*
 * Five named integer constants numbered consecutively from zero to four.
 */
namespace FlexCel.Render
{
    internal enum VNodeState
    {
        SzArray = 0,
        TheMedia = 1,
        Chain = 2,
        RequestMethod = 3,
        ClusterSizeCmd = 4,
    }
}
