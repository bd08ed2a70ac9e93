/*
 * Declares TextboxHelper, an internal enumeration with three members valued zero to two.
 */
#pragma warning disable 168
namespace FlexCel.Render
{
    internal enum TextboxHelper
    {
        Expiration = 0,
        NormalModeImpl = 1,
        Preferred = 2,
    }
}
