/*
 * Declares an internal enumeration of seven members valued zero through six.
 */
namespace FlexCel.Render
{
    internal enum Example
    {
        Applies,
        NextLabelIndex,
        ReturnValues,
        FullName,
        Admin,
        LastRead,
        Durability,
    }
}
