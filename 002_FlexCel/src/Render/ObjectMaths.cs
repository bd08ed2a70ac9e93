/*
 * Four-member render enumeration with consecutive values from zero to three.
 */
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
    internal enum ObjectMaths
    {
        FlagFrozen = 0,
        VerFEBuild = 1,
        CharsUsed = 2,
        Int32Null = 3,
    }
}
