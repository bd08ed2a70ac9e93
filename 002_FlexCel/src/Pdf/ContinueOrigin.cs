/*
 * Internal enumeration with two members numbered explicitly from zero.
 */
#region Using Directives


using FlexCel.XlsAdapter;
using System.Data.Common;

#endregion

namespace FlexCel.Pdf
{
    internal enum ContinueOrigin
    {
        QuoteName = 0,
        IsThis = 1,
    }
}
