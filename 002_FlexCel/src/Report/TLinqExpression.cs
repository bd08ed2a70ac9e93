/*
 * Pairs a LINQ expression node with an IsConstant flag, which is set for literals and date
 * functions; PrepareConversions converts the flagged operand to the other operand's type.
 */
using System.Linq.Expressions;

using FlexCel.Core;

#pragma warning restore SA1649 // File name should match first type name

namespace FlexCel.Report
{
    internal struct TLinqExpression
    {
        internal Expression Expression;
        internal bool IsConstant;
        internal TLinqExpression(Expression expression, bool isConstant)
        {
            this.Expression = expression;
            this.IsConstant = isConstant;
        }
    }
}
