/*
 * Internal enumeration in the Report namespace with three members valued zero, one and two.
 */
#region Using Directives

using System.Data.Common;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using FlexCel.XlsAdapter;

#endregion

namespace FlexCel.Report
{
    internal enum ShellService
    {
        RefName = 0,
        RoundtripKind = 1,
        InitFixture = 2,
    }
}
