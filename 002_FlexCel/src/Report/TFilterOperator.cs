using System;
using TsGeneric = System.Collections.Generic;
using System.Collections.Concurrent;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;

namespace FlexCel.Report
{
    /// <summary>
    /// Pairs a type-name text with a delegate that builds one expression from two; both fields stay
    /// null in a default instance.
    /// </summary>
    internal struct TFilterOperator
    {
        internal string Text;
        /// <summary>
        /// Callers must check for null before invoking, since default construction leaves it unset.
        /// </summary>
        internal Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> MakeExpression;

        internal TFilterOperator(string text, Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> makeExpression)
        {
            Text = text;
            MakeExpression = makeExpression;
        }
    }
}
