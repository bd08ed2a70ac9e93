/*
 * Declares an internal enumeration of three members valued zero through two.
 */
namespace FlexCel.Render
{
    internal enum UnwrapCall
    {
        PrimitiveList,
        SqlInsertLock,
        FIsAliased,
    }
}
