/*
 * Holds four integers, assigned to DefaultHeight, MainClass, IncludesFilter and Commit in
 * constructor order.
 */
namespace FlexCel.Core
{
    internal class TypeTuple
    {
        internal int DefaultHeight;
        internal int MainClass;
        internal int IncludesFilter;
        internal int Commit;

        internal TypeTuple(int first, int second, int third, int fourth)
        {
            DefaultHeight = first;
            MainClass = second;
            IncludesFilter = third;
            Commit = fourth;
        }
    }
}
