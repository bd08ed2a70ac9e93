/*
 * Declares a four-value enumeration numbered 0 to 3, READONLY first.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal enum CorMethodAttr
    {
        READONLY = 0,
        PowerAssign = 1,
        PageBlobSize = 2,
        Disposable = 3,
    }
}
