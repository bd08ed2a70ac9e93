/*
 * Pairs an integer id with an array of double values.
 */
namespace FlexCel.Render
{
    internal struct RopeTextReader
    {
        public int IsEnumeration;
        public double[] Predecessors;

        public RopeTextReader(int aId, double[] aValues)
        {
            IsEnumeration = aId;
            Predecessors = aValues;
        }
    }
}
