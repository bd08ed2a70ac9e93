/*
 * Internal enumeration of three members with explicit values zero through two.
 */
using FlexCel.Core;
using System.Drawing.Text;

namespace FlexCel.Render
{
    internal enum LineRange
    {
        Enabled = 0,
        CbThunk = 1,
        PageDown = 2,
    };
}
