/*
 * Internal enum numbered 2 through 5, so its default value, zero, names no member.
 */
namespace FlexCel.XlsAdapter
{
    enum WriteDelete
    {       
        ModifierMask = 2,
        MessageType = 3,
        TrimmedLength = 4,
        Ambiguous = 5
    }
}
