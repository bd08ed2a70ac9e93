/*
 * Plain pair of an int LineBreak and a long Runtime, both set by the constructor.
 */
namespace FlexCel.Core
{
    internal struct PathIsRelative
    {
        public int LineBreak;
        public long Runtime;

        public PathIsRelative(int aPos, long aId)
        {
            LineBreak = aPos;
            Runtime = aId;
        }
    }
}
