/*
 * Declares a three-value enumeration numbered 0 to 2, BinderTarget first.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum BufferManager
    {
        BinderTarget = 0,
        HorizJoins = 1,
        JScript = 2,
    }
}
