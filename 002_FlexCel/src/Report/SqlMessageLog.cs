/*
 * Declares an internal enum of four constants with explicit values 0 through 3.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal enum SqlMessageLog
    {
        VerFEMajor = 0, Direction = 1, Executes = 2,
        OrderId = 3
    }
}
