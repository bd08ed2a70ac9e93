/*
 * Single-member enum whose ForPattern is zero, so default values equal it.
 */
namespace FlexCel.Render
{
    internal enum IsNumber
    {
        ForPattern = 0
    }
}
