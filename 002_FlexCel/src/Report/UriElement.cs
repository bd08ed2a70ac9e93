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
    internal struct UriElement
    {
        internal string ImportedTypes;
        /// <summary>
        /// Callers must check for null before invoking, since default construction leaves it unset.
        /// </summary>
        internal Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> NoDataMarker;

        internal UriElement(string importedTypes, Func<System.Linq.Expressions.Expression, System.Linq.Expressions.Expression, System.Linq.Expressions.Expression> noDataMarker)
        {
            ImportedTypes = importedTypes;
            NoDataMarker = noDataMarker;
        }
    }
}
