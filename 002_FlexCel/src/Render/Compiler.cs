/*
 * Declares an internal enumeration with a single member, valued zero.
 */
namespace FlexCel.Render
{
    internal enum Compiler
    {
        StringSize,
    }
}
