/*
 * Holds an Override stage and a prepared SimpleNode together as one small value.
 */
namespace FlexCel.Core
{
    internal struct EmptyExpr
    {
        internal EmptyExpr(Override orderedStage, SimpleNode prepared)
        {
            OrderedStage = orderedStage;
            Prepared = prepared;
        }

        internal SimpleNode Prepared;

        internal Override OrderedStage;
    }
}
