/*
 * Holds one LINQ expression tree as a small value-type filter expression.
 */
using System.Linq.Expressions;

namespace FlexCel.Report
{
    internal struct TFilterExpression
    {
        internal Expression Expr;

        internal TFilterExpression(Expression expr)
        {
            Expr = expr;
        }
    }
}
