/*
 * Internal enumeration of three members, numbered explicitly from zero to two.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using System.Drawing.Printing;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal enum OwinRequest
    {
        CsDemo1 = 0,
        Completion = 1,
        HtmlFallback = 2,
    }
}
