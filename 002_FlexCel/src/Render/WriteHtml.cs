/*
 * Declares an internal enumeration of five members valued zero through four.
 */
namespace FlexCel.Render
{
    internal enum WriteHtml
    {
        OffParent,
        SpeedOrders,
        AliasScope,
        GetMethod,
        MoveBack,
    }
}
