/*
 * Declares an internal enumeration of five members valued zero through four.
 */
namespace FlexCel.Render
{
    internal enum ExitCode
    {
        Inherited,
        Update,
        Isinst,
        DeleteRoles,
        XMsVersion,
    }
}
