/*
 * Declares an internal enum of twelve constants with explicit consecutive values 0 through 11;
 * Event1 is the zero default.
 */
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Render
{
    internal enum BigInt
    {
        Event1 = 0,
        IsDebugEnabled = 1,
        NormalSched = 2,
        StartOffsets = 3,
        Strength = 4,
        PrivateCache = 5,
        FamORAssem = 6,
        TheCall = 7,
        CtUnion = 8,
        ColonAssign = 9,
        HboxBottom = 10,
        StreamContents = 11,
    }
}
