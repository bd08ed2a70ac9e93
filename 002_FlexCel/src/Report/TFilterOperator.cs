/*
 * Pairs an operator name with a delegate that builds one LINQ expression from two operand
 * expressions.
 */
using System;
using TsGeneric = System.Collections.Generic;
using System.Collections.Concurrent;
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal struct TFilterOperator
    {
        internal string Name;
        /// <summary>
        /// Receives two operand expressions and returns the combined one; a default-constructed
        /// struct leaves this null.
        /// </summary>
        internal Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> Build;

        internal TFilterOperator(string name, Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> build)
        {
            Name = name;
            Build = build;
        }
    }
}
