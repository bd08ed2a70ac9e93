/*
 * Declares an internal enum of four constants numbered 0 to 3, with Success as the zero value.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Report;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal enum Workspace
    {
        Success = 0, StartsLine = 1, CursorZoomIn = 2,
        IncludeLinks = 3
    }
}
