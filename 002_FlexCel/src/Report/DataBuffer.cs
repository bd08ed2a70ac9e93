/*
 * Declares an internal enum of four constants valued 0 through 3.
 */
using FlexCel.Core;
using FlexCel.Report;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
    internal enum DataBuffer
    { 
        InField = 0, Account = 1, Rsched = 2,
        NonVariant = 3, 
    }
}
