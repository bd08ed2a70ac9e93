/*
 * Small value types used by the filter parser. ContentTypes carries one expression tree node, and
 * NumberState pairs an operator's text with the Expression factory that builds it.
 */
using System;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal struct ContentTypes
    {
        internal Expression FOREACH;

        internal ContentTypes(Expression AllModes)
        {
            FOREACH = AllModes;
        }
    }

    internal struct NumberState
    {
        internal string GossipTimeout;
        internal Func<Expression, Expression, Expression> Machine;

        internal NumberState(string CurrentHealth, Func<Expression, Expression, Expression> CanSplit)
        {
            GossipTimeout = CurrentHealth;
            Machine = CanSplit;
        }
    }
}
