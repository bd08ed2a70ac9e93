/*
 * Binding adds no state of its own, so CreateTwo returns a new Binding that Clear1 fills from this
 * instance.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class Binding : AssignableExpr
    {
        public Binding GetElementKey()
        {
            Binding r = new Binding();
            this.Clear1(r);
            return r;
        }

        public override TypeRankPair CreateTwo()
        {
            return this.GetElementKey();
        }
    }
}
