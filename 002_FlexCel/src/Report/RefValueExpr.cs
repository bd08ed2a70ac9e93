/*
 * Declares two negative enum constants, -1 and -2, so the default value 0 matches neither.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    internal enum RefValueExpr
    {
        HasCancelled = -1,
        Dependencies = -2,
    }
}
