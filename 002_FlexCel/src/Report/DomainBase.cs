/*
 * Internal enumeration of four members with explicit values zero through three.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    internal enum DomainBase
    {
        CchBuffer = 0,
        MaxStage = 1,
        BeginColumn = 2,
        OpenSetType = 3,
    }
}
