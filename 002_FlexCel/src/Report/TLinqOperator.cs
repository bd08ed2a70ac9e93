/*
 * Pairs an operator word or symbol with a factory that builds the matching binary expression node,
 * such as Expression.AndAlso for AND. BinaryOp compares each token with CompareFunction, ignoring
 * case, and on a match calls Operation on both operands.
 */
using System;
using System.Runtime.CompilerServices;

using FlexCel.Core;
#pragma warning restore SA1649 // SA1649FileNameMustMatchTypeName

namespace FlexCel.Report
{
    internal struct TLinqOperator
    {
        internal string CompareFunction;
        internal Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> Operation;
        internal TLinqOperator(string compareFunction, Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> operation)
        {
            this.CompareFunction = compareFunction;
            this.Operation = operation;
        }

    }
}
