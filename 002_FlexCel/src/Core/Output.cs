/*
 * Internal enumeration of seventeen values with no explicit numbers, so each equals its zero-based
 * position in declaration order.
 */
namespace FlexCel.Core
{
    internal enum Output
    {
        Orange,
        DownloadUrl,
        NotExtended,
        ShowModuleName,
        FixedYear,
        KnownOpCodes,
        StateStack,
        Upsert,
        FatalCounter,
        MessageTypes,
        Running,
        GenderRow,
        ZeroDate,
        UShort,
        FixedString,
        Isvolatile,
        FirstString
    }
}
