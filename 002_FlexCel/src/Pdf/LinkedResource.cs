/*
 * Names six int-backed values numbered 0 to 5, from ByNavigation to ArgLocals, in declaration
 * order.
 */
using System.Drawing.Imaging;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
    internal enum LinkedResource : int
    {
        ByNavigation,
        TpType,
        CenterThumb,
        ResultBar,
        LocalConstant,
        ArgLocals
    }
}
