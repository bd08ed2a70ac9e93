/*
 * Declares an internal enum of three constants valued 0, 1 and 2.
 */
using FlexCel.Core;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
    internal enum ViewModel4
    {
        ErrorShown = 0, LetKeywordRole = 1, PIMapping = 2,
    }
}
