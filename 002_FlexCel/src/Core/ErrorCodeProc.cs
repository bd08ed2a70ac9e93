/*
 * Internal enumeration of seventeen members with default numbering, so their values run from zero
 * to sixteen in declaration order.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    enum ErrorCodeProc
    {
        StartMouseXY,
        Function,
        InputStream,
        TimeDateStamp,
        DefaultPooled,
        EscapePressed,
        NFileSizeHigh,
        SliceSize,
        PropertyAccess,
        StorageKey, FnDo9, HmacSha256,
        ActiveObjects, RedirectUrl, ResolveLinkTos, OverheadValid, SeqRange3
    }
}
