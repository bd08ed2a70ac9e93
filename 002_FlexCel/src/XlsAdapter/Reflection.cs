/*
 * Internal value type holding two boolean flags, both false in a default instance.
 */
#region Using Directives

using FlexCel.Pdf;
using System.Data.Common;
using System.Data.OleDb;
using FlexCel.Report;
using FlexCel.Core;

#endregion

namespace FlexCel.XlsAdapter
{
    internal struct Reflection
    {
        internal bool ExpandedButton;
        internal bool FnDo7;
    }
}
