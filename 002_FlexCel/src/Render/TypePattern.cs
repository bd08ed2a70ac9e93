/*
 * Four named values, numbered 0 through 3 by default.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum TypePattern
    {
        StartOffset,
        Positions,
        IdLength,
        MachineName,
    }
}
