/*
 * Names six values: INFINITE is pinned to -1 and the rest count up from it, so Instances is 0 and
 * MaxDepthSet is 4.
 */
namespace FlexCel.Core
{
    internal enum IndexOptions : int
    {
        INFINITE = -1,
        Instances,
        RemainingSeats,
        CurrentScope,
        FieldMarshals,
        MaxDepthSet
    }
}
