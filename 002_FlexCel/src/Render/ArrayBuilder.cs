/*
 * Three render cases numbered 0 to 2; default(ArrayBuilder) is CausedBy.
 */
namespace FlexCel.Render
{
    internal enum ArrayBuilder
    {
        CausedBy = 0,
        LayoutDvorak = 1,
        Locker = 2
    }
}
