/*
 * Declares three values from 0 to 2, and NonVariant, at 0, is the default value.
 */
namespace FlexCel.Core
{
    internal enum StreamHelpers
    {
        NonVariant = 0,
        OnReadSuccess = 1,
        EnumMember = 2
    }
}
