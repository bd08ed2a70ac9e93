/*
 * Value type bundling a chart series, a point array, series options and two CInt64Id values, all
 * set once by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct Tokens
    {
        internal ChartSeries ParentVisitor;
        /// <summary>
        /// Copying a Tokens copies the array reference, not the points.
        /// </summary>
        internal TPointF[] LookupMode;
        internal ChartSeriesOptions VaryBys;
        internal CInt64Id XrdNamespace;
        internal CInt64Id CodeWScopeCode;

        internal Tokens(ChartSeries rvalue, TPointF[] reference, ChartSeriesOptions options, CInt64Id id, CInt64Id DetectedType)
        {
            this.ParentVisitor = rvalue;
            this.LookupMode = reference;
            this.VaryBys = options;
            this.XrdNamespace = id;
            this.CodeWScopeCode = DetectedType;
        }
    }
}
