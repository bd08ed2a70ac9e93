/*
 * Internal enumeration of four members, numbered explicitly zero through three in declaration
 * order.
 */
#region Using Directives
using System.Drawing.Text;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
    internal enum LinkedResource
    {
        JustADouble = 0,

        Border = 1,

        StartY = 2,

        ReplayMessages = 3,
    };
}
