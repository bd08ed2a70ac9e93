/*
 * Internal enumeration with two negative members, -1 and -2; its default zero names neither.
 */
#region Using Directives

using System.Data.Common;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

#endregion

namespace FlexCel.Report
{
    internal enum DockGroup
    {
        Resizing = -1,
        SnXdata = -2,
    };

}
