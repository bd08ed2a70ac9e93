/*
 * Internal enumeration of four members with consecutive values zero through three.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    internal enum PlainBrush
    {
        MvxBindTag = 0,
        UserName = 1,
        MasterName = 2,
        NameContainer = 3,
    }
}
