/*
 * Internal enumeration of four members with explicit values zero through three, declared in the
 * Report namespace.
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
    internal enum ItemToMapDto
    {
        UnknownBang = 0,
        StreamSettings = 1,
        YyToken = 2,
        LineManager = 3,
    }
}
